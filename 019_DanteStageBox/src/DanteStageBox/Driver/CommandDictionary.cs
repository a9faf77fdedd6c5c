#region Using

using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;

#endregion 

namespace DanteStageBox.Driver
{
    /// <summary>
    /// The device driver for a DSB device GPI output
    /// </summary>
    internal sealed class CommandDictionary : DanteDeviceIO<GpiOutputParameterId>, IOwnable
    {
        /// <summary>
        /// Created in the constructor and disposed along with this driver.
        /// </summary>
        private readonly LocalOwnershipEnforcer<GpiOutputParameterId> m_OwnershipEnforcer;

        #region Construction and Destruction

        /// <summary>
        /// Initialises a new instance of the <see cref="CommandDictionary"/> class.
        /// </summary>
        /// <param name="slot">The slot on which this device is implemented.</param>
        /// <param name="indexInSlot">The index of the device within the <paramref name="slot"/>.</param>
        public CommandDictionary(Slot slot, int indexInSlot)
            : base(
                new GpiChannelDomainsBuilder(slot, indexInSlot,
                    IoStyle.Output))
        {
            // Built after the base constructor has finished, so the enforcer sees a fully
            // initialised device.
            m_OwnershipEnforcer = this.BuildLocalOwnershipEnforcer();
        } // end constructor

        #endregion 

        #region Fields

        private static readonly SeverityTraceSource ClassDebugStatic =
            new SeverityTraceSource("DanteStageBox.Driver.GpiOutput");

        #endregion 

        #region Public and override methods

        /// <see cref="DeviceDriver.Dispose"/>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Releases ownership only on explicit disposal, not during finalisation.
                    m_OwnershipEnforcer.Dispose();
                }
            } // end try
            finally
            {
                // The base class is always disposed, even if releasing the enforcer throws.
                base.Dispose(disposing);
            } // end finally
        } // end method

        #endregion

        #region Properties

        /// <see cref="DeviceDriver.Trace"/>
        public override SeverityTraceSource Trace
        {
            get { return ClassDebugStatic; }
        }

        /// <summary>
        /// The Dante <see cref="DomainId"/> for this product type.
        /// </summary>
        public override DomainId? OwnershipDomainId
        {
            // Ownership of GPI outputs is grouped under the GPIO domain.
            get { return DomainId.Gpio; }
        } // end property

        IOwnershipContext IOwnable.OwnershipContext
        {
            // Exposed through an explicit interface implementation, so callers need an IOwnable
            // reference to reach it.
            get { return m_OwnershipEnforcer.OwnershipContext; }
        }

        #endregion
    } // end class
} // end namespace
