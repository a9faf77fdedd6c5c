using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// Returns the number of events from a simple event counter in a device.
    /// </summary>
    public sealed class EventCountDeviceParameter : DeviceParameter<uint, int>, ISupportsConMonValueManager
    {
        /// <summary>
        /// The count last written to the trace log, or <see langword="null"/> if none has been written yet.
        /// </summary>
        private int? lastTracedCount;

        /// <summary>
        /// Backing value for <see cref="ISupportsConMonValueManager.ConMonValueManager"/>.
        /// </summary>
        private IConMonValueManager conMonValueManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventCountDeviceParameter"/> class.
        /// </summary>
        /// <param name="context">The context of construction.</param>
        public EventCountDeviceParameter(ParameterContext context)
            : base(context.Host)
        {
            // The base receives only the host, so a null context throws here or in the base before
            // Name is set.
            Name = context.Name;
        }

        /// <inheritdoc />
        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager {
            get
            {
                return conMonValueManager;
            }
            set
            {
                conMonValueManager = value;
            }
        }

        /// <inheritdoc />
        public override void BuildNetParameter()
        {
            // The network exposes a signed int while the device reports an unsigned count; see the
            // conversions below.
            NetParameter = new IntParameter(Name, this);
        }

        /// <summary>
        /// Gets the name of the host's network domain as text. Returns <see langword="null"/> if unknown.
        /// </summary>
        private string DomainNameText
        {
            get {
                var hostAsDeviceIO = Host as DeviceIO;
                if (hostAsDeviceIO == null)
                    return null;
                var netDomain = hostAsDeviceIO.ParameterisedNetDomain;
                if (netDomain == null)
                    return null;
                // The domain is looked up by the host ID of the domain address; a failed lookup
                // suppresses tracing rather than throwing.
                var domainName = NetManager.Instance.Domains.Lookup(new Address(netDomain.Address.HostID));
                if (!(domainName != null))
                    return null;
                return domainName.ToString();
            }
        }

        /// <summary>
        /// Writes the current count to the trace log, noting whether it was discovered, reset or changed.
        /// </summary>
        private void TraceCountChange() {
            var domainNameText = DomainNameText;
            // Without a domain name nothing is traced and lastTracedCount stays unchanged, so the
            // next trace with a name reports "discovered".
            if (domainNameText == null) {
                return;
            }
            string prefix = $"{domainNameText}: count of event [{Host}]";
            if (!lastTracedCount.HasValue) {
                Trace.TraceEvent(
                    TraceEventType.Verbose, 0,
                    "{0} discovered to be {1}.", prefix, FormattedValue);
            } else if (lastTracedCount.Value > FormattedValue) {
                Trace.TraceEvent(
                    TraceEventType.Verbose, 0,
                    "{0} reset to {1}.", prefix, FormattedValue);
            } else {
                Trace.TraceEvent(
                    TraceEventType.Verbose, 0,
                    "{0} changed to {1}.", prefix, FormattedValue);
            }
            // Stores the count just traced so the next call can tell a reset from a change.
            lastTracedCount = FormattedValue;
        }

        /// <inheritdoc />
        protected override void OnFormattedValueUpdated()
        {
            // The base update runs first so FormattedValue already holds the new count when it is
            // traced.
            base.OnFormattedValueUpdated();
            TraceCountChange();
        }

        /// <inheritdoc />
        protected override bool AreConsideredEqual(int first, int second)
        {
            return first == second;
        }

        /// <inheritdoc />
        public override bool ConvertFormattedValueToNativeValue(int formattedValue, out uint nativeValue)
        {
            // The cast is unchecked, so a negative int becomes a large uint; for example, -1
            // becomes 4294967295.
            nativeValue = (uint) formattedValue;
            return true;
        }

        /// <inheritdoc />
        public override bool ConvertNativeValueToFormattedValue(uint nativeValue, out int formattedValue)
        {
            // Counts above int.MaxValue wrap to negative numbers; for example, 2147483648 becomes
            // -2147483648, and the trace then sees a "reset".
            formattedValue = (int) nativeValue;
            return true;
        }

        /// <inheritdoc />
        public override bool GetCurrentNativeValue(out uint nativeValue)
        {
            return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue(
                ((ISupportsConMonValueManager)this).ConMonValueManager,
                out nativeValue);
        }

        /// <inheritdoc />
        protected override bool SetValue(string paramValue)
        {
            // Text writes are refused because the count is read-only from the device.
            return false;
        }

        /// <inheritdoc />
        public override string AcceptedValues => null;

        /// <inheritdoc />
        protected override bool SetValueInHost(int formattedValue)
        {
            // The event count is never pushed to the host.
            return false;
        }

        /// <inheritdoc />
        protected override bool ShouldPropagateReceivedNativeValue(uint nativeValue, bool isValueFromBulkStatus)
        {
            if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(
                nativeValue,
                this))
            {
                return false;
            }
            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }

        /// <inheritdoc />
        protected override bool IsFormattedValueSetViaDependency =>
            SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this)?.ConMonValueManager);

        /// <summary>
        /// Factory class used to builds instances of <see cref="EventCountDeviceParameter"/>.
        /// </summary>
        public sealed class Factory : ParameterFactory
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Factory"/> class.
            /// </summary>
            public Factory()
            { }

            /// <inheritdoc />
            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                // The behaviours array is ignored; every instance is built from the context alone.
                return new EventCountDeviceParameter(context);
            }
        }
    }
}
