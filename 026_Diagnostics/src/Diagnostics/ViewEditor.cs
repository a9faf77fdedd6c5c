/*
 * A DirectoryList whose equality and hash code depend only on its stored string, PublishXmlFile;
 * ToString appends that string in quotes to the base text.
 */
using System;

namespace Diagnostics
{
    sealed class ViewEditor : DirectoryList, IEquatable<ViewEditor>
    {
        private readonly string captionList;

        public string PublishXmlFile => captionList;

        /// <summary>
        /// Null maps to 0, so two instances with null strings hash alike, matching Equals.
        /// </summary>
        public override int GetHashCode() =>
            PublishXmlFile == null ? 0 : PublishXmlFile.GetHashCode();

        public override bool Equals(object obj) => Equals(obj as ViewEditor);

        public bool Equals(ViewEditor other)
        {
            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }

            // Strings compare by value, and two nulls count as equal.
            return other.PublishXmlFile == PublishXmlFile;
        }

        public override string ToString() =>
            $"{base.ToString()}[\"{captionList}\"]";

        sealed class OutlineLoader
        {
            public string captionList;

            /// <summary>
            /// The parameter shadows the field, so this.captionList names the field.
            /// </summary>
            internal bool JoinPlugin(NodeType captionList) =>
                captionList.FindPage.Contains(this.captionList);
        }
    }
}
