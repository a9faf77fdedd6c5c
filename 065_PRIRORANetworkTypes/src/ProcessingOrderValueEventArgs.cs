using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class carries the set of ProcessingOrderElements
    /// composing the processing order for a bus.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    [ProtoInclude(100, typeof(ProcessingOrderDisplayValueEventArgs))]
    public class ProcessingOrderValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The list of processing order elements described as a vector
        /// from top to bottom.
        /// </summary>
        [ProtoMember(1)]
        [System.Runtime.Serialization.DataMember]
        private List<ProcessingOrderElement> m_elements;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingOrderValueEventArgs"/> class.
        /// </summary>
        /// <param name="elements">The elements.</param>
        public ProcessingOrderValueEventArgs(IEnumerable<ProcessingOrderElement> elements)
        {
            // Copied, so later changes to the caller's sequence have no effect. A null sequence
            // throws.
            m_elements = new List<ProcessingOrderElement>(elements);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingOrderValueEventArgs"/> class. No elements
        /// are set, as they may not be known at this point (e.g. the Processing Order on a bus strip)
        /// The given elements are not null, so that classes trying to create it don't also need to do a lot of null checking
        /// when not all elements are know (e.g ProcessingOrder event on the Network just now passes no extra info.)
        /// </summary>
        public ProcessingOrderValueEventArgs()
        {
            m_elements = new List<ProcessingOrderElement>();
        }

        /// <summary>
        /// The ordered list of ProcessingOrderElements for this bus.
        /// </summary>
        public ReadOnlyCollection<ProcessingOrderElement> ProcessingOrder
        {
            get
            {
                // A read-only wrapper over the live list, so it shows later changes but cannot be
                // used to make them.
                return m_elements.AsReadOnly();
            }
        }

        /// <summary>
        /// Returns a copy of this instance.
        /// </summary>
        /// <returns>A copy of this ProcessingOrderValueEventArgs instance. Subsequent changes to the copy will not affect the original.</returns>
        public override object Clone()
        {
            ProcessingOrderValueEventArgs result = (ProcessingOrderValueEventArgs)base.Clone();
            // The copy gets its own list; an enum list needs no deeper copy.
            result.m_elements = new List<ProcessingOrderElement>(m_elements);

            return result;
        }

        /// <summary>
        /// Text represenatation of this instance.
        /// </summary>
        /// <returns>Returns a string represenation of this instance.</returns>
        public override string ToString()
        {
            var text = new StringBuilder().Append(base.ToString());
            foreach (ProcessingOrderElement elem in this.m_elements)
            {
                text.Append(" ").Append(elem);
            }
            return text.ToString();
        }

        /// <summary>
        /// Determines whether the specified <see cref="ProcessingOrderValueEventArgs"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The other object to compare against.</param>
        /// <returns>Returns a value indicating whether this object is equal to the other.</returns>
        public bool Equals(ProcessingOrderValueEventArgs other)
        {
            if (other == null) { return false; }
            // The types must match exactly, so a ProcessingOrderDisplayValueEventArgs never equals
            // a base instance with the same order. Moved elements are not compared.
            if (other.GetType() != this.GetType()) { return false; }
            // Order matters: A,B and B,A are not equal.
            return this.m_elements.SequenceEqual(other.m_elements);
        }

        /// <summary>
        /// Determines whether the specified <see langword="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The other object to compare against.</param>
        /// <returns>Returns a value indicating whether this object is equal to the other.</returns>
        public override bool Equals(object obj)
        {
            // A reference check up front; the typed Equals does not make one.
            if (obj == this) { return true; }
            return this.Equals(obj as ProcessingOrderValueEventArgs);
        }

        /// <summary>
        /// Gets a hash code for this instance.
        /// </summary>
        /// <returns>A hash.</returns>
        public override int GetHashCode()
        {
            int result = 0;
            foreach (ProcessingOrderElement elem in this.m_elements)
            {
                // Order-sensitive, in line with SequenceEqual. For example, elements with hashes 1
                // and 2 give 1*17+2 = 19, and the reverse order gives 2*17+1 = 35. The empty list
                // gives 0.
                result *= 17;
                result += elem.GetHashCode();
            }

            return result;
        }
    }
}
