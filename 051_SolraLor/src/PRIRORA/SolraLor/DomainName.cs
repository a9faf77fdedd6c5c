using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Dot separated domain name of up to five fields: host, sub host, slot, io index and component.
    /// </summary>
    [DataContract]
    public class DomainName : IEquatable<DomainName>, IComparable<DomainName>, INetLocatable<string> {
        /// <summary>
        /// The field separator.
        /// </summary>
        public const char Period = '.';

        public static DomainName Blank = new DomainName("");

        /// <summary>
        /// The m_string data.
        /// </summary>
        [DataMember(Name = "String")]
        private readonly string m_string = string.Empty;

        /// <summary>
        /// The domain segments.
        /// </summary>
        private string[] m_domainSegments = new string[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="DomainName"/> class.
        /// </summary>
        /// <param name="domainString">The domain string.</param>
        /// <exception cref="System.FormatException">Invalid domain string.</exception>
        public DomainName(string domainString) {
            // Trailing periods are dropped before splitting, so "1.2.." gives the name "1.2" with
            // two segments.
            int count = domainString.Length - domainString.Reverse().TakeWhile(_ => _ == Period).Count();
            string subString = domainString.Substring(0, count);
            // The setter rejects more than five segments with a FormatException.
            this.DomainSegments = subString.Split(Address.Periods, StringSplitOptions.None);
            this.m_string = subString;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DomainName"/> class.
        /// </summary>
        /// <param name="fields">The domain fields.</param>
        public DomainName(IEnumerable<string> fields) {
            // Unlike the string constructor, trailing empty fields are kept here and become "*".
            DomainSegments = fields.ToArray();
            this.m_string = String.Join(".", DomainSegments);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DomainName"/> class.
        /// </summary>
        public DomainName(DomainName other, bool prettyPrint = false) {
            // The segment array is copied, so clearing newlines does not change the source name.
            this.m_domainSegments = other.m_domainSegments.ToArray();
            if (prettyPrint) {
                for (int i = 0; i < this.m_domainSegments.Length; i++) {
                    this.m_domainSegments[i] = this.m_domainSegments[i].Replace("\n", "");
                }
            }
            // The string is rebuilt from the cleaned segments, so it can differ from the other
            // name's string.
            this.m_string = String.Join(".", DomainSegments);
        }

        #region Properties
        /// <summary>
        /// Gets or sets the domain segments.
        /// </summary>
        /// <value>The domain segments.</value>
        private  string[] DomainSegments {
            get {
                return m_domainSegments;
            }
            set {
                // A name has at most five fields: host, sub host, slot, io index and component.
                if (value.Length > 5) {
                    throw new FormatException(String.Format("Invalid domain string"));
                }
                // Splitting an empty string gives one empty segment. That is stored as zero
                // segments, so a blank name is qualified to None.
                if (value.Length == 1 && value[0] == "") {
                    m_domainSegments = new string[0];
                    return;
                }
                m_domainSegments = value;
                // Empty fields after the first become the wildcard "*". An empty first field is
                // kept as is. The array passed in is changed in place.
                for (int i = 1; i < value.Length; ++i) {
                    if (String.IsNullOrEmpty(m_domainSegments[i])) {
                        m_domainSegments[i] = "*";
                    }
                }
            }
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <value>The host.</value>
        public string Host {
            get {
                // Fields beyond the qualification depth read as empty instead of indexing past the
                // array.
                if ((int) QualifiedTo < (int) DomainField.Host) {
                    return String.Empty;
                }
                return DomainSegments[DomainField.Host.AsIndex()];
            }
        }

        /// <summary>
        /// Gets the sub host.
        /// </summary>
        /// <value>The sub host.</value>
        public string SubHost {
            get {
                if ((int) QualifiedTo < (int) DomainField.SubHost) {
                    return String.Empty;
                }
                return DomainSegments[DomainField.SubHost.AsIndex()];
            }
        }

        /// <summary>
        /// Gets the slot.
        /// </summary>
        /// <value>The slot.</value>
        public string Slot {
            get {
                if ((int) QualifiedTo < (int) DomainField.Slot) {
                    return String.Empty;
                }
                return DomainSegments[DomainField.Slot.AsIndex()];
            }
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public string IOIndex {
            get {
                if ((int) QualifiedTo < (int) DomainField.Index) {
                    return String.Empty;
                }
                return DomainSegments[DomainField.Index.AsIndex()];
            }
        }

        public string Component {
            get {
                if ((int) QualifiedTo < (int) DomainField.Component) {
                    return String.Empty;
                }
                return DomainSegments[DomainField.Component.AsIndex()];
            }
        }
        #endregion Properties
        public string GetDomainFieldAsString(DomainField domainField) {
            switch (domainField) {
                case DomainField.Host:
                    return Host;
                case DomainField.SubHost:
                    return SubHost;
                case DomainField.Slot:
                    return Slot;
                case DomainField.Index:
                    return IOIndex;
                case DomainField.Component:
                    return Component;
                default:
                    // None and undefined values have no field.
                    throw new ArgumentException();
            }
        }

        #region String Information
        public bool IsHostID {
            get {
                return this.QualifiedTo == DomainField.Host;
            }
        }
        public bool IsSubHost {
            get {
                return this.QualifiedTo == DomainField.SubHost;
            }
        }
        public bool IsSlot {
            get {
                return this.QualifiedTo == DomainField.Slot;
            }
        }

        public bool IsIO {
            get {
                return this.QualifiedTo == DomainField.Index;
            }
        }

        public bool IsComponent {
            get {
                return QualifiedTo == DomainField.Component;
            }
        }

        public bool IsFullyQualified {
            get {
                return IsComponent;
            }
        }

        /// <summary>
        /// Gets the qualified to.
        /// </summary>
        /// <value>The qualified to.</value>
        public DomainField QualifiedTo {
            get {
                // The depth is the segment count cast to the enum. This relies on DomainField
                // values 1 to 5 running in segment order.
                return ((DomainField) this.DomainSegments.Length);
            }
        }

        #endregion String Information

        /// <summary>
        /// Superimposes the on.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>The resulting <see cref="DomainName"/>.</returns>
        public DomainName SuperimposeOn(DomainName other) {
            // The result keeps the other name's length. This name's leading fields overwrite it,
            // and any extra fields of this name are dropped. For example, "1.2" on "7.8.9" gives
            // "1.2.9".
            string[] fields = other.DomainSegments.ToArray();
            int j = 0;
            foreach (string domainString in this.DomainSegments.Take(fields.Length)) {
                fields[j++] = domainString;
            }
            return new DomainName(fields);
        }

        /// <summary>
        /// Converts to a string format.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString() {
            return this.m_string;
        }

        /// <summary>
        /// Determines whether [is equal] [the specified object].
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        ///   <c>true</c> if [is equal] [the specified object]; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }
            return this.Equals((DomainName) obj);
        }

        /// <summary>
        /// Gets the hashcode.
        /// </summary>
        /// <returns>
        /// The Hashcode<see cref="int"/>.
        /// </returns>
        public override int GetHashCode() {
            // Hash and equality both use the stored string, so names built from equal segments
            // compare equal.
            return this.m_string == null ? 0 : this.m_string.GetHashCode();
        }


        public static bool operator ==(DomainName left, DomainName right) {
            // object.Equals handles nulls before calling the typed Equals.
            return object.Equals(left, right);
        }

        public static bool operator !=(DomainName left, DomainName right) {
            return !(left == right);
        }

        public bool Equals(DomainName other) {
            return (object) other != null && this.m_string == other.m_string;
        }

        public int CompareTo(DomainName other) {
            // Ordinal comparison of the joined string. A null other throws.
            return string.CompareOrdinal(this.m_string, other.m_string);
        }
    }
}
