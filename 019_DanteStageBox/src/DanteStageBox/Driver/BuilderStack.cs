#region Using

using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.DanteStageBox.Driver.Construction;

#endregion

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Base class for all input and output audio channels in DSB
    /// </summary>
    /// <typeparam name="TEnum">The type of the enum.</typeparam>
    internal abstract class BuilderStack<TEnum> : DanteDeviceDriver<TEnum>, IOwnable
        where TEnum : struct
    {
        #region Construction and Destruction

        /// <summary>
        /// Initialises a new instance of the <see cref="BuilderStack&lt;TEnum&gt;"/> class.
        /// </summary>
        /// <param name="args">The properties received at construction.</param>
        /// <param name="ranges"></param>
        internal BuilderStack(DeviceDriverConstructionArgs args, DanteChannelRanges ranges)
            : base(args.DevicesHost, args.IndexOnHost)
        {
            // Stored before the enforcer is built, so the ranges are already set if the builder
            // reads them.
            m_DanteChannelRanges = ranges;
            m_OwnershipEnforcer = this.BuildLocalOwnershipEnforcer();
        }
        #endregion

        #region Fields

        private readonly DanteChannelRanges m_DanteChannelRanges;
        /// <summary>
        /// Owned by this driver and disposed together with it.
        /// </summary>
        private readonly LocalOwnershipEnforcer m_OwnershipEnforcer;

        #endregion

        #region Methods

        #region Methods (protected)

        /// <summary>
        /// Performs the tasks associated with freeing, releasing, or resetting managed and unmanaged resources.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Released only on explicit disposal, not during finalisation.
                    m_OwnershipEnforcer.Dispose();
                } // end if
            } // end try
            finally
            {
                // The base class is always disposed, even if disposing the enforcer throws.
                base.Dispose(disposing);
            } // end finally
        } // end method

        #endregion

        #endregion

        #region IOwnable members

        IOwnershipContext IOwnable.OwnershipContext
        {
            // Reachable only through IOwnable.
            get { return m_OwnershipEnforcer.OwnershipContext; }
        } // end property

        #endregion

        #region Properties

        /// <summary>  
        /// returns the DSB device implementation ranges.
        /// </summary>  
        public override DanteChannelRanges DanteChannelRanges
        {
            // These are the ranges passed in at construction; derived drivers use them to build
            // their I/O.
            get { return m_DanteChannelRanges; }
        } // end property

        #endregion
    } // end class
} // end namespace
