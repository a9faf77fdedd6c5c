using System.Text;
using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Browsing
{
    /// <summary>
    /// This class uniquely identifies a node in the network.
    /// </summary>
    public sealed class NodeSpecification
    {
        private readonly Device m_device;

        /// <summary>
        /// Builds a new NodeSpecification.
        /// </summary>
        public NodeSpecification(Device device)
        {
            m_device = device;
        }

        public Device Device { get { return m_device; } }

        public bool SpecifiesDevice { get { return true; } }

        public override string ToString()
        {
            // SpecifiesDevice always returns true, so this always yields "Dante device " followed
            // by the device. A null Device appends nothing.
            return SpecifiesDevice
                ? new StringBuilder("Dante device ").Append(Device).ToString()
                : "Dante network node";
        }
    }
}
