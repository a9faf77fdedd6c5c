/*
 * Wraps one string as a QueueToken whose equality, hash code and text form all come from that
 * string, and nests a helper that tests a setting's QuotePciture against a stored path.
 */
using System;
using System.Linq;


namespace Diagnostics
{
    internal sealed class DriveResolver : QueueToken, IEquatable<DriveResolver>
    {   
        /// 
        /// Returns the Message.
        /// 
        private readonly string messageSet;
        public string DisposeToolbox => messageSet;

        #region  Hash, Equals, ToString

        /// 
        /// Implementation of GetHashCode.
        /// 
        public override int GetHashCode() => DisposeToolbox == null ? 0 : DisposeToolbox.GetHashCode();

        /// 
        /// Implementation of Equals.
        /// 
        public override bool Equals(object obj) => Equals(obj as DriveResolver); public bool Equals(DriveResolver other) {
            // The null check comes first so that other.DisposeToolbox is never read from a null
            // reference, and string == then compares by value.
            if (object.ReferenceEquals(other, null)) {
                return false;
            } else if (object.ReferenceEquals(other, this)) {
                return true;
            } else return other.DisposeToolbox == DisposeToolbox;
        }

        /// 
        /// Returns a string.
        /// 
        public override string ToString() => base.ToString() + string.Format("[\"{0}\"]", messageSet);
        #endregion

        private sealed class OutlineTable {
            public string activePath;

            public OutlineTable()
            {
            }

            public bool ProcessDevice(ActivitySettings activePath)
            {
                // The parameter shadows the field, so this.activePath is needed to reach the
                // stored value.
                return activePath.QuotePciture.Contains(this.activePath);
            }
        }
    }
}
