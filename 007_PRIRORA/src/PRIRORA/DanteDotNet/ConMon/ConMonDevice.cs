namespace PRIRORA.DanteDotNet.ConMon
{
    using System;
    using System.Diagnostics;
    using DanteFacade;
    using Severity;
    using UtilsLib;

    /// <summary>
    /// Base for a device tracked by the registry; the registry keys it by DeviceId (null means
    /// offline) and follows DeviceIdChanged to move it between the offline set and the online map.
    /// </summary>
    public abstract class ConMonDevice
    {
        /// <summary>
        /// Lifetime variables
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(
            "ConMonDevice",
            SourceLevels.Information);

        /// <summary>
        /// behaviour and state variables
        /// </summary>
        private string name;                         // Name of device.
        private bool isOnline;               // Is the device online.
        private bool isOnlineAmbiguous;

        private DeviceId deviceId;

        /// <summary>
        /// Initialises a new instance of the <see cref="ConMonDevice"/> class.
        /// </summary>
        /// <param name="constructionArguments">
        /// The construction arguments.
        /// </param>
        protected ConMonDevice(DeviceConstructionArguments constructionArguments)
        {
            // Checked before the dereference below, so a null argument fails the assertion rather
            // than throwing later.
            PriroraAssert.Assert(
                constructionArguments != null,
                "constructionArguments != null");

            // Only the name is taken from the arguments; DeviceId stays null until ApplyDeviceId,
            // so a new device counts as offline.
            this.name = constructionArguments.InitialDeviceName;
        }

        /// <summary>
        /// Gets or sets the unique Dante device Id.
        /// </summary>
        public DeviceId DeviceId
        {
            get => this.deviceId;
            // Setting this directly raises no DeviceIdChanged, so the registry would keep the
            // device under its old key; ApplyDeviceId is the route that keeps registration in
            // step.
            internal set => this.deviceId = value;
        }

        /// <summary>
        /// Raises DeviceIdChanged only when the id really changes. Passing null clears the id,
        /// which moves a registered device to the offline set.
        /// </summary>
        public void ApplyDeviceId(DeviceId danteDeviceId)
        {
            // Covers both values null and the same instance, so no event fires.
            if (ReferenceEquals(this.DeviceId, danteDeviceId))
            {
                return;
            }

            // Equal but distinct ids count as no change; without this, re-applying an id would
            // make the registry deregister and reregister the device for nothing.
            if (danteDeviceId != null && danteDeviceId.Equals(this.DeviceId))
            {
                return;
            }

            // The new id must be stored before the event is raised, because the registry's handler
            // reads DeviceId to choose where to register the device.
            this.DeviceId = danteDeviceId;
            this.OnDeviceIdChanged();
        }

        /// <summary>
        /// EventHandler that is fired every time this device has an ID set.
        /// </summary>
        public event EventHandler DeviceIdChanged;

        /// <summary>
        /// Raises the DeviceIdChanged event.
        /// </summary>
        protected virtual void OnDeviceIdChanged()
        {
            this.DeviceIdChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the Dante device name.
        /// </summary>
        public string Name
        {
            get
            {
                // The constructor always sets a non-empty name and the setter rejects empty
                // values, so null here means the object was not built through the constructor.
                PriroraAssert.Assert(this.name != null);
                return this.name;
            }

            set
            {
                PriroraAssert.Assert(!string.IsNullOrEmpty(value));
                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this device is online.
        /// </summary>
        public bool IsOnline
        {
            get => this.isOnline;

            set
            {
                // Assigning the current value does nothing, so IsOnlineChanged fires only on a
                // real transition.
                if (this.isOnline == value)
                {
                    return;
                }

                this.isOnline = value;
                this.OnIsOnlineChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this device's IsOnline state is ambiguous.
        /// </summary>
        public bool IsOnlineAmbiguous
        {
            get => this.isOnlineAmbiguous;

            set
            {
                // As with IsOnline, OnIsOnlineAmbiguousChanged runs only when the value changes.
                if (this.isOnlineAmbiguous == value)
                {
                    return;
                }

                this.isOnlineAmbiguous = value;
                this.OnIsOnlineAmbiguousChanged();
            }
        }

        /// <summary>
        /// Event that is fired every time the IsOnline value is changed.
        /// </summary>
        public event EventHandler IsOnlineChanged;

        /// <summary>
        /// Raises the IsOnlineChanged event.
        /// </summary>
        protected virtual void OnIsOnlineChanged()
        {
            this.IsOnlineChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the IsOnlineAmbiguous value is changed.
        /// </summary>
        protected virtual void OnIsOnlineAmbiguousChanged()
        {
        }

        /// <summary>
        /// Gets the TraceSource used by this implementation.
        /// </summary>
        public TraceSource TraceSource => traceSource;

        /// <summary>
        /// Determine if this trace source should trace a message.
        /// </summary>
        /// <param name="traceEventType">
        /// The trace event type.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected bool ShouldTraceMessage(TraceEventType traceEventType) =>
            this.TraceSource?.Switch.ShouldTrace(traceEventType) ?? false;

        /// <summary>
        /// trace a message from this trace source.
        /// </summary>
        /// <param name="traceEventType">
        /// The trace event type.
        /// </param>
        /// <param name="format">
        /// The format.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        protected void TraceMessage(
            TraceEventType traceEventType,
            string format,
            params object[] args)
        {
            PriroraAssert.Assert(format != null, "format != null");
            PriroraAssert.Assert(args != null, "args != null");

            // Event id is always 0; the format and args are passed on to TraceEvent unchanged.
            this.TraceSource?.TraceEvent(traceEventType, 0, format, args);
        }

        /// <summary>
        /// Buffering is left to subclasses; the token is passed to both StartBuffering and
        /// StopBuffering.
        /// </summary>
        public abstract bool IsBuffering { get; }
        public abstract bool StartBuffering(object token);
        public abstract bool StopBuffering(object token);
    }
}
