using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Short labels for processing-order elements; any element not listed falls back to its enum
    /// name.
    /// </summary>
    public static class ProcessingOrderElememtEx
    {
        /// <summary>
        /// Built once, when the class is first used, so the InsertA label follows IsBroadcastFamily
        /// as it stood at that moment. BusTrim and SimpleBusTrim both show as "Trim".
        /// </summary>
        private static Dictionary<ProcessingOrderElement, string> s_elemNames = new Dictionary<ProcessingOrderElement, string> {
        { ProcessingOrderElement.AllPass, "All Pass" },
        { ProcessingOrderElement.Fader2, "Fader 2" },
        { ProcessingOrderElement.Dynamics1, "Dyn 1" },
        { ProcessingOrderElement.Dynamics2, "Dyn 2" },
        { ProcessingOrderElement.TalkbackInject, "TB Inj" },
        { ProcessingOrderElement.BusTrim, "Trim" },
        { ProcessingOrderElement.InsertA, Options.Options.IsBroadcastFamily ? "Ins" : "Ins A" },
        { ProcessingOrderElement.InsertB, "Ins B" },
        { ProcessingOrderElement.SimpleBusTrim, "Trim" },
        { ProcessingOrderElement.BusSummer, "Sum" },
    };

        /// <summary>
        /// A single lookup with TryGetValue would do the same work as ContainsKey followed by the
        /// indexer.
        /// </summary>
        public static string DisplayName(this ProcessingOrderElement el)
        {
            if (s_elemNames.ContainsKey(el))
            {
                return s_elemNames[el];
            }
            return el.ToString();
        }
    }

    /// <summary>
    /// This event args class carries the set of ProcessingOrderElements
    /// composing the processing order for a bus.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [ProtoContract]
    public class ProcessingOrderPrepareEventArgs : PrepareEventArgs
    {

        /// <summary>
        /// Default Constructor. Called by protocol buffers.
        /// </summary>
        public ProcessingOrderPrepareEventArgs():base()
        {
        }

        /// <summary>
        /// The list of known processing order elements
        /// as a vector.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        private List<ProcessingOrderElement> m_validElements
            = new List<ProcessingOrderElement>();

        /// <summary>
        /// Gets or sets the list of Valid Processing Order Elements for this bus.
        /// </summary>
        public List<ProcessingOrderElement> ValidElements
        {
            get { return m_validElements; }
            // The setter keeps the caller's list itself rather than a copy, and it does accept
            // null.
            set { m_validElements = value; }
        }

        /// <summary>
        /// Returns a copy of this instance.
        /// </summary>
        /// <returns>A copy of this ProcessingOrderPrepareEventArgs instance. Subsequent changes to the copy will not affect the original.</returns>
        public override object Clone()
        {
            ProcessingOrderPrepareEventArgs result
                = (ProcessingOrderPrepareEventArgs)base.Clone();

            // Elements are enums, so copying the list is enough to make it independent.
            result.m_validElements = new List<ProcessingOrderElement>(m_validElements);

            return result;
        }

        /// <summary>
        /// Textual representation of this instance.
        /// </summary>
        /// <returns>Returns a string representation of this instance.</returns>
        public override string ToString()
        {
            var text = new StringBuilder().Append(base.ToString());
            foreach (ProcessingOrderElement elem in this.m_validElements)
            {
                // The enum names are used here, not DisplayName.
                text.Append(" ").Append(elem);
            }
            return text.ToString();
        }
    }
}
