using PRIRORA.SolraLor.Domains;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Io family profile.
    /// </summary>
    public class IoFamilyProfile {
        /// <summary>
        /// The m_slot.
        /// </summary>
        private readonly Slot m_slot;

        /// <summary>
        /// The m_io style.
        /// </summary>
        private readonly NetworkTypes.RoutingAssignerArgs.IoStyle m_ioStyle;

        /// <summary>
        /// Initializes a new instance of the <see cref="IoFamilyProfile"/> class.
        /// </summary>
        /// <param name="slot">The slot.</param>
        /// <param name="ioStyle">The io style.</param>
        public IoFamilyProfile(Slot slot, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle) {
            // The slot and style are fixed at construction; a profile is immutable.
            this.m_slot = slot;
            this.m_ioStyle = ioStyle;
        }

        /// <summary>
        /// Gets the slot.
        /// </summary>
        /// <value>The slot.</value>
        public Slot Slot {
            get {
                return this.m_slot;
            }
        }

        /// <summary>
        /// Gets the io style.
        /// </summary>
        /// <value>The io style.</value>
        public NetworkTypes.RoutingAssignerArgs.IoStyle IoStyle {
            get {
                return m_ioStyle;
            }
        }
    }
}
