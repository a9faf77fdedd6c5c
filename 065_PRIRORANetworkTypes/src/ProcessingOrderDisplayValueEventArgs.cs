using System.Collections.Generic;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class extends ProcessingOrderValueEventArgs to carry a list of
    /// ProcessingOrderElements whose highlight state should have changed to signal a
    /// move event.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    public class ProcessingOrderDisplayValueEventArgs : ProcessingOrderValueEventArgs
    {

        /// <summary>
        /// The set of PO elements whose display states should have changed.
        /// </summary>
        [ProtoMember(1)]
        [System.Runtime.Serialization.DataMember]
        private readonly HashSet<ProcessingOrderElement> m_movedElements; 
     
        /// <summary>
        /// Initializes a new instance of the ProcessingOrderDisplayValueEventArgs class.
        /// </summary>
        /// <param name="elements">The elements comprising this processing order.</param>
        /// <param name="movedElements">The elements whose display state should change.</param>
        public ProcessingOrderDisplayValueEventArgs(IEnumerable<ProcessingOrderElement> elements, 
            IEnumerable<ProcessingOrderElement> movedElements)
            : base(elements)
        { 
            // Duplicates collapse into one. Order is not kept. A null sequence throws.
            m_movedElements = new HashSet<ProcessingOrderElement>(movedElements);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingOrderDisplayValueEventArgs"/> class.
        /// This sets up an empty instance - used when the ProcessingOrder on a bus strip is not known.
        /// </summary>
        public ProcessingOrderDisplayValueEventArgs():base()
        {
            m_movedElements = new HashSet<ProcessingOrderElement>();
        }

        /// <summary>
        /// Gets the set of PO elements whose display states have changed.
        /// </summary>
        public HashSet<ProcessingOrderElement> MovedElements
        {
            // A fresh copy is built on every read, so callers cannot change the stored set.
            get { return new HashSet<ProcessingOrderElement>(m_movedElements); }
        }
    }
}
