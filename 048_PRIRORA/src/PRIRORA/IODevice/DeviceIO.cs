/*
 * Wraps one network Io domain and its component domains as a hardware object. It attaches device
 * parameters to whichever domain should carry them and turns parameter updates into events.
 * AttachParameters builds each parameter's net parameter, subscribes to its formatted-value
 * updates and associates the non-null net parameters with ParameterisedNetDomain. Snapshottable
 * updates raise SnapshottedSettingsChanged, and OnSettingsChanged stamps a settings index derived
 * from Number before raising SettingsChanged. Dispose drops handlers, disposes attached parameters
 * and clears parameters on the Io and on every component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice
{
    public class DeviceIO : HardwareObject
    {
        public DeviceIO(Io netIO, params Component[] netComponents)
        {
            PriroraAssert.Assert(netIO != null, "netIO != null");
            PriroraAssert.Assert(netComponents != null, "netComponents != null");
            PriroraAssert.Assert(PriroraAssert.ForAll(netComponents, c => c != null));

            this.netIO = netIO;
            this.netComponents = netComponents;
        }

        /// <summary>
        /// OnSettingsChanged subtracts one from this value, so an Io index of 3 gives settings
        /// index 2.
        /// </summary>
        public virtual ushort Number => NetIO.Index;

        public Io NetIO
        {
            get
            {
                PriroraAssert.Assert(netIO != null);
                return netIO;
            }
        }

        public IEnumerable<Component> NetComponents
        {
            get
            {
                PriroraAssert.Assert(netComponents != null);

                return netComponents;
            }
        }

        /// <summary>
        /// Yields the Io first, then each component in constructor order; the asserts run only once
        /// enumeration starts, because the body is lazy.
        /// </summary>
        public IEnumerable<Domain> NetDomains
        {
            get
            {
                PriroraAssert.Assert(NetIO != null, "NetIO != null");
                PriroraAssert.Assert(PriroraAssert.ForAll(netComponents, c => c != null), "PriroraAssert.ForAll(m_netComponents, c => c != null)");

                yield return NetIO;

                foreach (var component in netComponents)
                {
                    yield return component;
                }
            }
        }

        /// <summary>
        /// Gives an empty sequence before AttachParameters has run, and again after Dispose has set
        /// the array back to null.
        /// </summary>
        public IEnumerable<DeviceParameter> DeviceParameters
        {
            get
            {
                var parameters = attachedParameters ?? Enumerable.Empty<DeviceParameter>();
                PriroraAssert.Assert(PriroraAssert.ForAll(parameters, p => p != null));

                return parameters;
            }
        }

        /// <summary>
        /// With exactly one component, parameters go on that component; with zero or several they
        /// go on the Io. For example, an Io with two components carries the parameters itself.
        /// </summary>
        public Domain ParameterisedNetDomain
        {
            get
            {
                var parameterisedDomain = netComponents.Length == 1
                                            ? netComponents[0]
                                            : (Domain)netIO;

                PriroraAssert.Assert(parameterisedDomain != null);
                return parameterisedDomain;
            }
        }

        public Container Components
        {
            get
            {
                // The lock makes the lazy creation happen once when threads read at the same time,
                // so every caller shares one Container.
                lock (gate)
                {
                    return componentContainer ?? (componentContainer = new Container());
                }
            }
        }

        /// <summary>
        /// Stores the array, replacing any earlier one. BuildNetParameter must run on each
        /// parameter before NetParameter is read below, and parameters whose NetParameter is still
        /// null are dropped by WhereNotNull.
        /// </summary>
        public void AttachParameters(DeviceParameter[] deviceParameters)
        {
            PriroraAssert.Assert(deviceParameters != null, "deviceParameters != null");
            PriroraAssert.Assert(PriroraAssert.ForAll(deviceParameters, deviceParameter => deviceParameter != null),
                             "PriroraAssert.ForAll(deviceParameters, deviceParameter => deviceParameter != null)");
            attachedParameters = deviceParameters;

            foreach (var deviceParameter in attachedParameters)
            {
                deviceParameter.BuildNetParameter();
                deviceParameter.FormattedValueUpdated += OnFormattedValueUpdated;
            }

            var netParameters = attachedParameters
                                .Select(p => p.NetParameter)
                                .WhereNotNull()
                                .ToArray();

            ParameterisedNetDomain
                .AssociateParameters(netParameters);
        }

        /// <summary>
        /// Names ParameterisedNetDomain unless the Io has exactly one sub-domain, in which case the
        /// Io itself is renamed. For example, one component with one sub-domain names the Io, while
        /// one component with two sub-domains names that component.
        /// </summary>
        public virtual void PushComponentName(string name)
        {
            var applicableNetDomain = ParameterisedNetDomain;

            if (NetIO?.SubDomains != null &&
                NetIO.SubDomains.Count() == 1)
            {
                applicableNetDomain = NetIO;
            }

            if (applicableNetDomain == null)
            {
                return;
            }

            applicableNetDomain.Name = name;
        }

        public event EventHandler SnapshottedSettingsChanged;

        /// <summary>
        /// The sender is cast to DeviceParameter, so only parameters subscribed in AttachParameters
        /// should raise this event. Updates from non-snapshottable parameters are ignored.
        /// </summary>
        private void OnFormattedValueUpdated(object sender, EventArgs e)
        {
            if (!((DeviceParameter)sender).IsSnapshottable)
            {
                return;
            }

            OnSnapshottedSettingsChanged();
        }

        private void OnSnapshottedSettingsChanged() =>
            SnapshottedSettingsChanged?.Invoke(this, EventArgs.Empty);

        public event EventHandler<SettingsEventArgs> SettingsChanged;

        public void OnSettingsChanged(SettingsEventArgs e)
        {
            e.SettingsIndex = Number - 1;

            SettingsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true. Handlers are nulled first, so updates
        /// raised while parameters are disposed reach no subscriber. base.Dispose sits in finally,
        /// so it runs even if a step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                {
                    return;
                }

                SnapshottedSettingsChanged = null;
                SettingsChanged = null;

                var deviceParameters = attachedParameters;
                if (deviceParameters != null)
                {
                    foreach (var deviceParameter in deviceParameters)
                    {
                        deviceParameter.Dispose();
                    }

                    attachedParameters = null;
                }

                NetIO.ClearParameters();

                foreach (var netComponent in NetComponents)
                {
                    netComponent.ClearParameters();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public override string ToString()
        {
            var io = NetIO;
            var components = NetComponents;

            return io == null || components is null
                ? "Detached device I/O"
                : $"{io.IOStyle} \"{io.Name}\"";
        }

        private readonly Io netIO;
        private readonly Component[] netComponents;
        /// <summary>
        /// Null until AttachParameters runs, and null again after Dispose.
        /// </summary>
        private DeviceParameter[] attachedParameters;

        private readonly object gate = new object();
        private Container componentContainer;
    }
}
