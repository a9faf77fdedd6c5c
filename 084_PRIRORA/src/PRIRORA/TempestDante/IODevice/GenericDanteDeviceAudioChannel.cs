using System;
using System.Globalization;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using Channel = DanteFacade.Routing.Channel;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Implements <see cref="DanteDeviceIO"/> to provide default functionality for a Dante audio-channel device IO.
    /// </summary>
    public abstract class GenericDanteDeviceAudioChannel : DanteDeviceIO, INamed
    {
        #region Constructors

        /// <summary>
        /// Constructs a new generic Dante device audio channel.
        /// </summary>
        /// <param name="channelDomainsProvider">Provides the appropriate domains for the I/O channel.</param>
        /// <param name="routingChannel">Routing channel that should be mapped to this device IO.</param>
        protected GenericDanteDeviceAudioChannel(IProvidesChannelDomains channelDomainsProvider, Channel routingChannel = null)
            : base(channelDomainsProvider)
        {
            // This may be null when the caller passes no routing channel.
            RoutingChannel = routingChannel;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Generates a sensible default name.
        /// </summary>
        /// <returns>Generated name.</returns>
        protected virtual string GenerateName() => Number.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Generates a sensible default label.
        /// </summary>
        /// <returns>Name.</returns>
        protected virtual string GenerateLabel() => string.Empty;

        #endregion

        /// <summary>
        /// Gets or sets the base name parameter of the device IO at time of mapping. Settable only
        /// by this, base and containing classes, and derived classes.
        /// </summary>
        public StringDeviceParameter NameParameter
        {
            get
            {
                return nameParameter;
            }

            set
            {
                // The name is refreshed straight away so the new parameter takes the generated
                // name. A null parameter is skipped there.
                nameParameter = value;
                (this as INamed).RefreshName();
            }
        }

        /// <summary>
        /// Gets or sets the label parameter of the device IO at time of mapping. Settable only
        /// by this, base and containing classes, and derived classes.
        /// </summary>
        public StringDeviceParameter LabelParameter
        {
            get
            {
                return labelParameter;
            }

            set
            {
                // Unregister from the old parameter before swapping, or label events from it would
                // still arrive after replacement. Register on the new one only after it is
                // assigned.
                UnregisterForLabelChanges();
                labelParameter = value;
                RegisterForLabelChanges();
                (this as INamed).RefreshLabel();
            }
        }

        #region INamed implementation

        void INamed.RegisterForLabelChanges()
        {
            RegisterForLabelChanges();
        }

        void INamed.UnregisterForLabelChanges()
        {
            UnregisterForLabelChanges();
        }

        void INamed.RefreshName()
        {
            // The name parameter is driven only from the generated name. Derived classes change it
            // by overriding GenerateName.
            NameParameter?.ProcessNativeValue(GenerateName());
        }

        void INamed.RefreshLabel()
        {
            string name = GenerateName();
            string label = GenerateLabel();
            uint n;

            // The bare name is shown when the label adds nothing: it is empty, it is just this
            // channel's number (for example label "5" on channel 5), or it equals the name.
            if (string.IsNullOrEmpty(label) ||
                (uint.TryParse(label, out n) && n == Number) ||
                label.Equals(name))
            {
                PushComponentName(name); // Set to default derived name.
            }
            else
            {
                // For example, name "3" and label "Vocal" give "3: Vocal".
                PushComponentName($"{name}: {label}");
            }
        }

        /// <summary>
        /// Label changes are always refused through this interface, and the callback is never
        /// invoked.
        /// </summary>
        bool INamed.RequestSetLabel(string newLabel, Action callbackAfterSucess) => false;

        bool INamed.RequestRemoveLabel(Action callbackAfterSucess) => false;
        #endregion

        #region LabelParameter changes

        /// <summary>
        /// Implementers should register to receive label updates from the <see cref="LabelParameter"/>.
        /// </summary>
        protected abstract void RegisterForLabelChanges();

        /// <summary>
        /// Implementers should unregister to receive label updates from the <see cref="LabelParameter"/>.
        /// </summary>
        protected abstract void UnregisterForLabelChanges();

        #endregion

        private StringDeviceParameter nameParameter;

        private StringDeviceParameter labelParameter;
    }
}
