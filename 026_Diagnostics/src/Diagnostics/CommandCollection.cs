/*
 * Gives CommandCollection value semantics keyed on one string: Equals and GetHashCode both use
 * JoinComponent, so instances with equal text match in sets and dictionaries.
 */
using System;

namespace Diagnostics
{
    internal sealed class CommandCollection : MenuTree, IEquatable<CommandCollection>
    {
        private readonly string rootVersion;
        private sealed class DeploymentType
        {
            public string rootVersion;

            /// <summary>
            /// The parameter shadows the field, hence this.rootVersion; returns true when FindMenu
            /// contains that string.
            /// </summary>
            internal bool ProcessTextFile(MethodEventArgs rootVersion)
            {
                return rootVersion.FindMenu.Contains(this.rootVersion);
            }
        }

        public string JoinComponent => rootVersion;

        public override int GetHashCode()
        {
            if (JoinComponent == null)
            {
                // A null key hashes to 0, consistent with Equals treating two null keys as equal.
                return 0;
            }
            return JoinComponent.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CommandCollection);
        }

        public bool Equals(CommandCollection other)
        {
            if (other == null)
            {
                return false;
            }
            if ((object)other == this)
            {
                return true;
            }
            // String == compares ordinally and case-sensitively.
            return other.JoinComponent == JoinComponent;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format("[\"{0}\"]", rootVersion);
        }
    }
}
