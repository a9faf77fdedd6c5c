using System.Diagnostics;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.Severity;
using PRIRORA.TempestDante.Ownership;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>
    ///     Enforces the ownership context settings based on the current ownership state of the ownership context.
    /// </summary>
    public class LocalOwnershipEnforcer : HardwareObject
    {
        /// <summary>
        /// Unlike the other sources this one is built without an explicit level.
        /// </summary>
        private readonly static TraceSource Log = new SeverityTraceSource("TempestDante.IODevice.Ownership.LocalOwnershipEnforcer");
        private IOwnershipContext ownershipContext;

        /// <summary>
        ///     Constructs a new ownership context enforcer from the specified ownership context object.
        /// </summary>
        /// <param name="ownershipContext">The ownership context.</param>
        public LocalOwnershipEnforcer(IOwnershipContext ownershipContext)
        {
            this.ownershipContext = ownershipContext;
            // A change in the configured name is treated like a state change and reapplies
            // read-only status to every subject parameter.
            ConfiguredOwnershipProvider.Instance.OwnershipNameChanged += HandleOwnershipNameChanged;
            // Reads the state parameter at once, so the context must not be disposed or lack that
            // parameter here; construction would throw.
            OwnershipContext.LocalOwnershipStateParameter.ValueUpdated += HandleLocalOwnershipStateUpdated;
            // Applied once at construction so parameters start in the right state before any
            // update arrives.
            ApplyOwnershipState();
        }

        /// <summary>Gets the ownership context.</summary>
        /// <value>The ownership context.</value>
        public IOwnershipContext OwnershipContext => ownershipContext;

        /// <summary>
        /// Does nothing after disposal, because the context has been cleared.
        /// </summary>
        private void ApplyOwnershipState()
        {
            IOwnershipContext context = OwnershipContext;
            if (context == null)
            {
                return;
            }

            bool localHostIsOwner = context.LocalHostIsOwner;
            bool readOnly = !localHostIsOwner;
            // The owner owns the parameters' state; a host that does not own the device gets
            // read-only parameters that only influence it.
            PropagationPolicy policy = localHostIsOwner ? PropagationPolicy.OwnsState : PropagationPolicy.InfluencesState;
            Log.TraceEvent(TraceEventType.Information, 0,
                "{0} applying read-only status {1} and propagation policy {2}.", this, readOnly, policy);
            foreach (DeviceParameter parameter in context.ParametersSubjectToOwnership)
            {
                // Marks the read-only state against this enforcer as its source, so the enforcer
                // applies its own state to each parameter.
                parameter.UpdateReadOnly(this, readOnly, false);
                parameter.PropagationPolicy = policy;
                // Checked after the update because IsReadOnly may stay true for reasons other than
                // this enforcer.
                if (!parameter.IsReadOnly)
                {
                    // Only writable parameters are refreshed from the device; read-only ones keep
                    // their rendered values.
                    parameter.RefreshNativeValue();
                }
            }
        }

        private void HandleOwnershipNameChanged(object sender, System.EventArgs e)
        {
            ApplyOwnershipState();
        }

        private void HandleLocalOwnershipStateUpdated(object sender, System.EventArgs e)
        {
            ApplyOwnershipState();
        }

        /// <summary>Converts this object to its string representation.</summary>
        /// <returns>The string representation of this object.</returns>
        public override string ToString()
        {
            return string.Format("LocalOwnershipEnforcer [{0}]", OwnershipContext);
        }

        /// <summary>Disposes this object.</summary>
        /// <param name="disposing">Whether the object is being disposed.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Clearing the context makes later ApplyOwnershipState calls do nothing. The
                    // event subscriptions made in the constructor remain.
                    ownershipContext = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
