/*
 * Tracks one network adapter's hardware and IP state and raises events to subscribers when that
 * state changes. A caller first hands over the detected GUID and WMI object through
 * InitialiseFromDetectedGuid, then polls CheckAvailabilityStatus. Each poll refreshes hardware
 * data and then either marks the adapter available or escalates recovery attempts; on success it
 * registers with SettingsChangeWatcher. After that, the watcher pushes updates through the
 * IAdapterChangeReceiver methods, which replace the stored snapshot only when it differs and fire
 * events after releasing the lock. IP state is guarded by updateLock and hardware state by
 * hwSettingsLock, and setter methods write through AdapterWmiConfig and leave the watcher to
 * report the result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net;
using System.Threading;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// System class for PRIRORA managed network settings
    /// </summary>
    public class AdapterConfig : IAdapterChangeReceiver
    {
        /// <summary>
        /// One trace source is shared by every instance, and each message includes Id so the
        /// adapters can be told apart in the log.
        /// </summary>
        private static readonly SeverityTraceSource Trace =
            new SeverityTraceSource("AdapterConfig", SourceLevels.Information);

        /// <summary>
        /// FixAdapterStatus gives up once its call count exceeds this value, so with 5 the sixth
        /// call is the one that marks the adapter as InitialisationFailed.
        /// </summary>
        private const int MaxSettingsUpdateAttempts = 5;

        /// <summary>
        /// Guards currentIpSettings and every WMI write. Monitor locks are re-entrant, so public
        /// setters that call each other or read CurrentIpSettings while holding it do not deadlock.
        /// When both locks are needed, this one is taken before hwSettingsLock, as in
        /// InitialiseFromDetectedGuid.
        /// </summary>
        private readonly object updateLock = new object();

        private readonly string DefaultIpAddr;

        /// <summary>
        /// Starts with empty hardware settings and IP settings that carry the default address, so
        /// the snapshot properties return values before any hardware has been detected.
        /// </summary>
        public AdapterConfig(NetAdapterId id)
        {
            Id = id;
            DefaultIpAddr = id == NetAdapterId.Lan ? IPAddress.Loopback.ToString() : "0.0.0.0";

            currentHwSettings = new HwSettings();
            currentIpSettings = new IpSettings(DefaultIpAddr);
        }

        #region Config change events

        /// <summary>
        /// WMI object for the adapter hardware. InitialiseFromDetectedGuid supplies it first, each
        /// availability check reloads it, and a failed reload disposes and clears it so the next
        /// check fetches a new one.
        /// </summary>
        private ManagementObject adapterManagementObject;

        /// <summary>
        /// Hardware settings last received by this object
        /// </summary>
        private HwSettings currentHwSettings;

        /// <summary>
        /// Keeps tally of the number of times we have tried to auto correct bad adapter status
        /// </summary>
        private int numAutoFixForBadStatusAttempts;

        /// <summary>
        /// IP settings last received by this object
        /// </summary>
        private IpSettings currentIpSettings;

        /// <summary>
        /// Holding place for the settings of an adapter forced by IP subnet clash detection
        /// </summary>
        private IpSettings forcedSubnetSettings;

        /// <summary>
        /// This object is registered with SettingsChangeWatcher and updated on network interface events
        /// </summary>
        /// <param name="newHwSettings"></param>
        void IAdapterChangeReceiver.HardwareSettingsChanged(HwSettings newHwSettings)
        {
            //Create a hardware availability event if apprpriate (i.e. adapter has just become available)
            if (State != InitState.InitialisedOk)
            {
                // Until the adapter is marked available, each watcher update also gets a chance to
                // move it to InitialisedOk and fire AvailabilityChanged. Once it is initialised,
                // this check is skipped.
                CheckForCorrectHardwareInitialisation(newHwSettings);
            }

            // Runs after the availability check, so availability subscribers hear about the
            // adapter before hardware subscribers see the new settings.
            TriggerHardwareSettingsChangedEvent(newHwSettings);
        }

        /// <summary>
        /// This object is registered with SettingsChangeWatcher and updated on settings changed monitor events
        /// </summary>
        /// <param name="newIpSettings"></param>
        void IAdapterChangeReceiver.IpSettingsChanged(IpSettings newIpSettings)
        {
            // Watcher updates take the same path as the initial read in ValidateSettings, so
            // address validation and the conflict check apply to both.
            TriggerIpSettingsChangedEvent(newIpSettings);
        }

        /// <summary>
        /// Compares and swaps the stored snapshot under hwSettingsLock but raises the event only
        /// after releasing it, so handlers that read CurrentHwSettings or subscribe do not run
        /// while this method holds the lock. Settings equal to the stored ones produce no event.
        /// </summary>
        private void TriggerHardwareSettingsChangedEvent(HwSettings newHwSettings)
        {
            var settingsChanged = false;

            lock (hwSettingsLock)
            {
                settingsChanged = !currentHwSettings.Equals(newHwSettings);
                if (settingsChanged)
                {
                    currentHwSettings = newHwSettings;
                }
            }

            if (settingsChanged)
            {
                // Handlers receive a newly constructed HwSettings built from the update, not the
                // instance now held in currentHwSettings.
                FireHardWareSettingsChangedEvent(new HwSettings(newHwSettings));
            }
        }

        /// <summary>
        /// Normalises the address, runs the conflict check and replaces the stored snapshot under
        /// updateLock, then fires IpSettingsChanged followed by IpAddressChanged outside the lock.
        /// Example: stored address A, update reports address B with the other fields unchanged;
        /// both events fire, the second with old A and new B.
        /// </summary>
        private void TriggerIpSettingsChangedEvent(IpSettings newIpSettings)
        {
            var settingsChanged = false;

            // The old address is read before validation and locking, so the later IpAddressChanged
            // comparison is against the value stored before this update.
            var oldIpAddress = currentIpSettings.IpAddr;

            // Mutates the caller's object: an address that IpAddressUtils rejects is overwritten
            // with DefaultIpAddr, so a Lan update with an illegal address is stored and reported
            // as loopback.
            newIpSettings.IpAddr = ValidateIpAddress(newIpSettings.IpAddr);

            var newIpAddress = newIpSettings.IpAddr;

            lock (updateLock)
            {
                // Runs on every update, even when nothing else changed, so the conflict flag and
                // error text always reflect the latest report.
                CheckForIpAddressConflict(newIpSettings);

                //Check if the settings have changed
                settingsChanged = !currentIpSettings.Equals(newIpSettings);
                if (settingsChanged)
                {
                    currentIpSettings = newIpSettings;
                }
            }

            // Only a real change fires events. The address event needs the normalised address
            // itself to differ, so a change to only the mask or gateway fires IpSettingsChanged
            // alone.
            if (settingsChanged)
            {
                //Fire the IP settings changed event
                FireCurrentIpSettingsChangedEvent(new IpSettings(newIpSettings));

                //Fire the IP address changed event as this is a common special case
                TriggerIpAddressChangedEvent(oldIpAddress, newIpAddress);
            }
        }

        /// <summary>
        /// Reassigns HasCriticalSettingsError and LastOperatingSystemSettingsErrorStr on every IP
        /// update, so an earlier conflict is cleared as soon as an update arrives without one.
        /// Multiple addresses produce only a warning and leave the error state alone.
        /// </summary>
        private void CheckForIpAddressConflict(IpSettings newIpSettings)
        {
            HasCriticalSettingsError = newIpSettings.HasIpAddressConflict;

            if (HasCriticalSettingsError)
            {
                Trace.TraceEvent(TraceEventType.Error,
                    0,
                    "IP address conflict detected for {0} IP='{1}'",
                    Id, newIpSettings.UnvalidatedIpAddress);

                LastOperatingSystemSettingsErrorStr = string.Format(
                    "IP address conflict detected for {0}, please reconfigure IP settings and restart.", Id);

                // The caller holds updateLock here, so AdapterSettingsError handlers run inside
                // that lock.
                FireXProcSettingsErrorEvent();
            }
            else
            {
                LastOperatingSystemSettingsErrorStr = "";
            }

            if (newIpSettings.HasMultipleIpAddresses)
            {
                Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "Multiple IP addresses detected for {0} (addresses='{1}')",
                    Id, newIpSettings.UnvalidatedIpAddress);
            }
        }

        /// <summary>
        /// Plain string inequality, so the event fires only when the normalised address text
        /// differs.
        /// </summary>
        private void TriggerIpAddressChangedEvent(string oldIp, string newIp)
        {
            if (newIp != oldIp)
            {
                FireIpAddressChangedEvent(oldIp, newIp);
            }
        }

        #endregion

        #region Event delegates and Accessors

        /// <summary>
        /// Event delegates
        /// </summary>
        private EventHandler<IpAddressChangeEventArgs> ipAddressChangedHandlers;

        /// <summary>
        /// Private field-like events. The public HwSettingsChanged and AvailabilityChanged
        /// accessors wrap them in locks so that subscribing and the immediate replay happen
        /// together.
        /// </summary>
        private event EventHandler<HwSettingsChangeEventArgs> HardwareSettingsChanged;

        private event EventHandler<AdapterAvailabilityEventArgs> AdapterAvailabilityChanged;

        /// <summary>
        /// Backing fields for the lock-free events below. They are written only through
        /// Interlocked.CompareExchange in the accessors and read once into a local when fired.
        /// </summary>
        private EventHandler<IpSettingsChangeEventArgs> ipSettingsChangedHandlers;

        private EventHandler userSettingsErrorHandlers;

        private EventHandler adapterSettingsErrorHandlers;

        private EventHandler ipSubnetIsClashingChangeHandlers;

        #region External publish and subscribe to events

        /// <summary>
        /// Lock-free subscription: read the delegate, build the combined list, and publish it with
        /// CompareExchange only if the field still holds what was read. If another thread swapped
        /// it in the meantime, retry with the value found. Subscribing null leaves the list
        /// unchanged.
        /// </summary>
        public event EventHandler<IpAddressChangeEventArgs> IpAddressChanged
        {
            add
            {
                EventHandler<IpAddressChangeEventArgs> ipAddressChanged = ipAddressChangedHandlers;
                EventHandler<IpAddressChangeEventArgs> assumed;
                do
                {
                    assumed = ipAddressChanged;
                    var newEvent = (EventHandler<IpAddressChangeEventArgs>)Delegate.Combine(assumed, value);
                    ipAddressChanged = Interlocked.CompareExchange(ref ipAddressChangedHandlers, newEvent, assumed);
                } while (ipAddressChanged != assumed);
            }
            // Same retry loop for removal. Removing a handler that is not subscribed leaves the
            // list as it is, so the first exchange succeeds and the loop ends.
            remove
            {
                EventHandler<IpAddressChangeEventArgs> ipAddressChanged = ipAddressChangedHandlers;
                EventHandler<IpAddressChangeEventArgs> assumed;
                do
                {
                    assumed = ipAddressChanged;
                    var removeEvent = (EventHandler<IpAddressChangeEventArgs>)Delegate.Remove(assumed, value);
                    ipAddressChanged = Interlocked.CompareExchange(ref ipAddressChangedHandlers, removeEvent, assumed);
                } while (ipAddressChanged != assumed);
            }
        }

        /// <summary>
        /// Subscribing immediately raises the event with the current hardware snapshot to every
        /// subscriber, not only the new one, while hwSettingsLock is held. The lock keeps
        /// currentHwSettings from being swapped between adding the handler and reading the
        /// snapshot.
        /// </summary>
        public event EventHandler<HwSettingsChangeEventArgs> HwSettingsChanged
        {
            add
            {
                lock (hwSettingsLock)
                {
                    HardwareSettingsChanged += value;
                    FireHardWareSettingsChangedEvent(CurrentHwSettings);
                }
            }
            remove
            {
                lock (hwSettingsLock)
                {
                    HardwareSettingsChanged -= value;
                }
            }
        }

        /// <summary>
        /// A new subscriber hears about availability only if the adapter is already available, and
        /// then every subscriber receives a true event; nothing is replayed for an unavailable
        /// adapter. Sharing the lock with CheckForCorrectHardwareInitialisation means a subscriber
        /// cannot miss the transition, though it may receive it twice.
        /// </summary>
        public event EventHandler<AdapterAvailabilityEventArgs> AvailabilityChanged
        {
            add
            {
                lock (syncRootAdapterAvailabilityEvent)
                {
                    AdapterAvailabilityChanged += value;
                    if (AvailableForUse)
                    {
                        FireAdapterAvailabilityChangeEvent(AvailableForUse);
                    }
                }
            }
            remove
            {
                lock (syncRootAdapterAvailabilityEvent)
                {
                    AdapterAvailabilityChanged -= value;
                }
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as IpAddressChanged. No current value is replayed to new
        /// subscribers.
        /// </summary>
        public event EventHandler<IpSettingsChangeEventArgs> IpSettingsChanged
        {
            add
            {
                EventHandler<IpSettingsChangeEventArgs> ipSettingsChanged = ipSettingsChangedHandlers;
                EventHandler<IpSettingsChangeEventArgs> assumed;
                do
                {
                    assumed = ipSettingsChanged;
                    var newEvent = (EventHandler<IpSettingsChangeEventArgs>)Delegate.Combine(assumed, value);
                    ipSettingsChanged = Interlocked.CompareExchange(ref ipSettingsChangedHandlers, newEvent, assumed);
                } while (ipSettingsChanged != assumed);
            }
            remove
            {
                EventHandler<IpSettingsChangeEventArgs> ipSettingsChanged = ipSettingsChangedHandlers;
                EventHandler<IpSettingsChangeEventArgs> assumed;
                do
                {
                    assumed = ipSettingsChanged;
                    var removeEvent = (EventHandler<IpSettingsChangeEventArgs>)Delegate.Remove(assumed, value);
                    ipSettingsChanged = Interlocked.CompareExchange(ref ipSettingsChangedHandlers, removeEvent, assumed);
                } while (ipSettingsChanged != assumed);
            }
        }

        /// <summary>
        /// Raised through SignalUserSettingsError after a setter fails; LastUISettingErrorStr holds
        /// the message.
        /// </summary>
        public event EventHandler UserSettingsError
        {
            add
            {
                EventHandler userSettingsError = userSettingsErrorHandlers;
                EventHandler assumed;
                do
                {
                    assumed = userSettingsError;
                    var newEvent = (EventHandler)Delegate.Combine(assumed, value);
                    userSettingsError = Interlocked.CompareExchange(ref userSettingsErrorHandlers, newEvent, assumed);
                } while (userSettingsError != assumed);
            }
            remove
            {
                EventHandler userSettingsError = userSettingsErrorHandlers;
                EventHandler assumed;
                do
                {
                    assumed = userSettingsError;
                    var removeEvent = (EventHandler)Delegate.Remove(assumed, value);
                    userSettingsError = Interlocked.CompareExchange(ref userSettingsErrorHandlers, removeEvent, assumed);
                } while (userSettingsError != assumed);
            }
        }

        /// <summary>
        /// Raised for operating-system-level problems, either an IP address conflict or
        /// FixAdapterStatus giving up; LastOperatingSystemSettingsErrorStr carries the text.
        /// </summary>
        public event EventHandler AdapterSettingsError
        {
            add
            {
                EventHandler adapterSettingsError = adapterSettingsErrorHandlers;
                EventHandler assumed;
                do
                {
                    assumed = adapterSettingsError;
                    var newEvent = (EventHandler)Delegate.Combine(assumed, value);
                    adapterSettingsError = Interlocked.CompareExchange(ref adapterSettingsErrorHandlers, newEvent, assumed);
                } while (adapterSettingsError != assumed);
            }
            remove
            {
                EventHandler adapterSettingsError = adapterSettingsErrorHandlers;
                EventHandler assumed;
                do
                {
                    assumed = adapterSettingsError;
                    var removeEvent = (EventHandler)Delegate.Remove(assumed, value);
                    adapterSettingsError = Interlocked.CompareExchange(ref adapterSettingsErrorHandlers, removeEvent, assumed);
                } while (adapterSettingsError != assumed);
            }
        }

        /// <summary>
        /// Raised by SetSubnetClashStatus only when the clash flag flips; IpSubnetIsClashing and
        /// IpSubnetClashErrorStr hold the new state.
        /// </summary>
        public event EventHandler IpSubnetIsClashingChange
        {
            add
            {
                EventHandler ipSubnetIsClashingChange = ipSubnetIsClashingChangeHandlers;
                EventHandler assumed;
                do
                {
                    assumed = ipSubnetIsClashingChange;
                    var newEvent = (EventHandler)Delegate.Combine(assumed, value);
                    ipSubnetIsClashingChange = Interlocked.CompareExchange(ref ipSubnetIsClashingChangeHandlers, newEvent, assumed);
                } while (ipSubnetIsClashingChange != assumed);
            }
            remove
            {
                EventHandler ipSubnetIsClashingChange = ipSubnetIsClashingChangeHandlers;
                EventHandler assumed;
                do
                {
                    assumed = ipSubnetIsClashingChange;
                    var removeEvent = (EventHandler)Delegate.Remove(assumed, value);
                    ipSubnetIsClashingChange = Interlocked.CompareExchange(ref ipSubnetIsClashingChangeHandlers, removeEvent, assumed);
                } while (ipSubnetIsClashingChange != assumed);
            }
        }

        #endregion

        #region Internal event firing functions

        /// <summary>
        /// Each Fire method copies the handler field into a local first, so an unsubscribe on
        /// another thread between the null check and the call cannot make it invoke null.
        /// </summary>
        private void FireIpAddressChangedEvent(string oldIpAddr, string newIpAddr)
        {
            var ipAddressChanged = ipAddressChangedHandlers;
            if (ipAddressChanged != null)
            {
                Trace.TraceEvent(TraceEventType.Verbose,
                    0,
                    "Adapter {0} IpAddressChanged event fired {1} => {2}",
                    Id, oldIpAddr, newIpAddr);

                // Handlers run on whichever thread delivered the update, after updateLock has been
                // released.
                ipAddressChanged(this, new IpAddressChangeEventArgs(oldIpAddr, newIpAddr));
            }
        }

        /// <summary>
        /// Reads the private field-like event. It is called from
        /// TriggerHardwareSettingsChangedEvent outside the lock and from the subscribe accessor
        /// inside hwSettingsLock.
        /// </summary>
        private void FireHardWareSettingsChangedEvent(HwSettings hwSettings)
        {
            var hardwareSettingsChanged = HardwareSettingsChanged;
            if (hardwareSettingsChanged != null)
            {
                Trace.TraceEvent(TraceEventType.Verbose,
                     0,
                     "Adapter {0} Hardware change event fired",
                     Id);

                hardwareSettingsChanged(this, new HwSettingsChangeEventArgs { NewHwSettings = hwSettings });
            }
        }

        private void FireCurrentIpSettingsChangedEvent(IpSettings newIpSettings)
        {
            var currentIpSettingsChanged = ipSettingsChangedHandlers;
            if (currentIpSettingsChanged != null)
            {
                Trace.TraceEvent(TraceEventType.Verbose,
                     0,
                     "Adapter {0} IpSettingsChanged event fired",
                     Id);

                currentIpSettingsChanged(this, new IpSettingsChangeEventArgs { NewIpSettings = newIpSettings });
            }
        }

        /// <summary>
        /// Both callers pass AvailableForUse right after it became or was found true.
        /// </summary>
        private void FireAdapterAvailabilityChangeEvent(bool availability)
        {
            var adapterAvailabilityChanged = AdapterAvailabilityChanged;
            if (adapterAvailabilityChanged != null)
            {
                Trace.TraceEvent(TraceEventType.Information,
                     0,
                     "Adapter {0} availability change event fired",
                     Id);

                adapterAvailabilityChanged(this, new AdapterAvailabilityEventArgs(availability));
            }
        }

        private void FireUserSettingsErrorEvent()
        {
            var userSettingsError = userSettingsErrorHandlers;
            if (userSettingsError != null)
            {
                Trace.TraceEvent(TraceEventType.Verbose,
                     0,
                     "Adapter {0} UserSettingsError event fired",
                     Id);

                userSettingsError(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Despite its name, this raises AdapterSettingsError.
        /// </summary>
        private void FireXProcSettingsErrorEvent()
        {
            var adapterSettingsError = adapterSettingsErrorHandlers;
            if (adapterSettingsError != null)
            {
                Trace.TraceEvent(TraceEventType.Verbose,
                     0,
                     "Adapter {0} AdapterSettingsError event fired",
                     Id);

                adapterSettingsError(this, EventArgs.Empty);
            }
        }

        private void FireSubnetIsClashingEvent()
        {
            var ipSubnetIsClashingChange = ipSubnetIsClashingChangeHandlers;
            if (ipSubnetIsClashingChange != null)
            {
                Trace.TraceEvent(TraceEventType.Verbose,
                     0,
                     "Adapter {0} IpSubnetIsClashingChange event fired",
                     Id);

                ipSubnetIsClashingChange(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stores the message before raising the event, so handlers can read it from
        /// LastUISettingErrorStr.
        /// </summary>
        private void SignalUserSettingsError(string userSettingsErrorMessage)
        {
            LastUISettingErrorStr = userSettingsErrorMessage;
            Trace.TraceEvent(TraceEventType.Error,
                0,
                "Adapter {0} UserSettingsError \"{1}\"",
                Id, userSettingsErrorMessage);

            FireUserSettingsErrorEvent();
        }

        #endregion

        #endregion

        #region Control Actions (trigger changes)

        /// <summary>
        /// Must run before the other control actions because it creates wmiAdapterHelper, which
        /// they dereference. State becomes DetectedAndInitialising, and GuidStr and the helper are
        /// set under both locks in updateLock-then-hwSettingsLock order.
        /// </summary>
        public void InitialiseFromDetectedGuid(string guidStr, ManagementObject mObject)
        {
            Trace.TraceEvent(TraceEventType.Verbose,
                0,
                "InitialiseFromDetectedGuid called for adapter {0}",
                Id);

            //We just detected the hardware
            State = InitState.DetectedAndInitialising;
            // The supplied WMI object is kept as given; RefreshAdapterManagementObject reloads it
            // on the next availability check.
            adapterManagementObject = mObject;

            //Initialise the wmi adapter helper
            lock (updateLock)
            {
                lock (hwSettingsLock)
                {
                    GuidStr = guidStr;
                    wmiAdapterHelper = new AdapterWmiConfig(GuidStr, Id, Trace);
                }
            }
        }

        /// <summary>
        /// Polled after InitialiseFromDetectedGuid. Each call reloads the WMI object and stores the
        /// hardware snapshot. While the adapter is not yet initialised, the call either marks it
        /// available and runs ValidateSettings or, when shouldTryToFixBadStatus is true, counts one
        /// more recovery attempt. Exceptions are logged and swallowed so a polling loop keeps
        /// going.
        /// </summary>
        public void CheckAvailabilityStatus(bool shouldTryToFixBadStatus)
        {
            Trace.TraceEvent(TraceEventType.Verbose,
                0,
                "CheckAvailabilityStatus called for adapter {0}",
                Id);

            // Without a helper, the hardware has not been passed in yet, so only an error is
            // logged.
            if (wmiAdapterHelper != null)
            {
                try
                {
                    // Refresh on every call.
                    RefreshAdapterManagementObject();

                    //Get the current hardware settings
                    var hwSettings = wmiAdapterHelper.GetHwSettings(adapterManagementObject);

                    //Store the current hardware settings
                    TriggerHardwareSettingsChangedEvent(new HwSettings(hwSettings));

                    Trace.TraceEvent(TraceEventType.Verbose,
                        0,
                        "CheckAvailabilityStatus got device info: {0}",
                        hwSettings);

                    /*
                     * We only need to check for available status as we can't be available if we weren't enabled.
                     */
                    if (State != InitState.InitialisedOk)
                    {
                        // Once State is InitialisedOk this block is skipped, and later calls only
                        // refresh hardware data.
                        if (!CheckForCorrectHardwareInitialisation(hwSettings))
                        {
                            if (shouldTryToFixBadStatus)
                            {
                                FixAdapterStatus(hwSettings);
                            }
                        }
                        else
                        {
                            // Runs on the check that first finds the adapter available. It
                            // registers with the watcher and loads the initial settings.
                            ValidateSettings();
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceEvent(TraceEventType.Error,
                        0,
                        "CheckAvailabilityStatus exception {0}",
                        e);
                }
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error,
                    0,
                    "CheckAvailabilityStatus: the hardware for \"{0}\" is not detected yet!",
                    Id);
            }
        }

        /// <summary>
        /// Subscribes and reads the current address under the lock that IP updates take, so no
        /// address change can fall between the returned value and the first event the caller
        /// receives.
        /// </summary>
        public string RegisterForIpAddressChanges(EventHandler<IpAddressChangeEventArgs> args)
        {
            lock (updateLock)
            {
                IpAddressChanged += args;
                return IpAddress;
            }
        }

        /// <summary>
        /// Never throws. A missing helper or a WMI failure is only logged, so callers cannot tell
        /// whether the change took effect.
        /// </summary>
        public void SetAdapterEnabled(bool enabled)
        {
            try
            {
                wmiAdapterHelper.SetAdapterEnabled(enabled);
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error,
                    0,
                    "SetAdapterEnabled adapter {0}: exception {1}",
                    Id, e);
            }
        }

        /// <summary>
        /// Does nothing when already in DHCP. Before switching, it writes the adapter's own IP as
        /// the gateway, the same value ClearGateway and SetFixedGateway use for no gateway. On
        /// success the adapter is restarted instead of forcing a watcher check.
        /// </summary>
        public void SetDhcpMode()
        {
            lock (updateLock)
            {
                if (DhcpMode) { return; }

                try
                {
                    wmiAdapterHelper.SetFixedGateway(IpAddress);
                    if (!wmiAdapterHelper.SetDhcpMode())
                    {
                        // A false return and an exception both end in the same user-facing
                        // message.
                        SignalUserSettingsError("Failed to set DHCP mode");
                    }
                    else
                    {
                        wmiAdapterHelper.Restart();
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceEvent(TraceEventType.Error,
                        0,
                        "SetDhcpMode adapter {0}: exception {1}",
                        Id, e);
                    SignalUserSettingsError("Failed to set DHCP mode");
                }
            }
        }

        /// <summary>
        /// Writes a static IP and mask through the helper; null arguments are passed on unchanged
        /// and logged as "null". The stored settings are not touched here:
        /// ForceCheckForSettingsChanges makes the watcher read back the result and deliver it
        /// through IpSettingsChanged.
        /// </summary>
        public void SetFixedMode(string ipAddress = null, string netMask = null)
        {
            lock (updateLock)
            {
                try
                {
                    Trace.TraceEvent(TraceEventType.Verbose,
                        0,
                        "SetFixedMode on adapter {0} with IP={1} mask={2}",
                        Id,
                        !String.IsNullOrWhiteSpace(ipAddress) ? ipAddress : "null",
                        !String.IsNullOrWhiteSpace(netMask) ? netMask : "null");

                    if (!wmiAdapterHelper.SetFixedMode(ipAddress, netMask))
                    {
                        SignalUserSettingsError("Failed to set Fixed mode");
                    }
                    else
                    {
                        //Force a configuration check to pick up the changes we have just made
                        Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceEvent(TraceEventType.Error,
                        0,
                        "SetFixedMode adapter {0}: exception {1}",
                        Id, e);
                    SignalUserSettingsError("Failed to set Fixed mode");
                }
            }
        }

        /// <summary>
        /// Keeps the current mask. SetFixedMode and the SubNetmask read both re-enter the outer
        /// lock, which Monitor allows.
        /// </summary>
        public void SetFixedIpAddress(string ipAddr)
        {
            lock (updateLock)
            {
                SetFixedMode(ipAddr, SubNetmask);
            }
        }

        /// <summary>
        /// Keeps the current address and changes only the mask.
        /// </summary>
        public void SetFixedNetmask(string netMaskAddr)
        {
            lock (updateLock)
            {
                SetFixedMode(IpAddress, netMaskAddr);
            }
        }

        /// <summary>
        /// Only in fixed mode. The gateway is set to the adapter's own address, the value this
        /// class writes when no gateway is wanted.
        /// </summary>
        public void ClearGateway()
        {
            lock (updateLock)
            {
                if (!DhcpMode)
                {
                    SetFixedGateway(IpAddress);
                }
            }
        }

        public void SetFixedGateway(string gatewayAddr)
        {
            lock (updateLock)
            {
                if (String.IsNullOrWhiteSpace(gatewayAddr) || gatewayAddr.StartsWith("0."))
                {
                    gatewayAddr = IpAddress;
                }

                try
                {
                    if (!wmiAdapterHelper.SetFixedGateway(gatewayAddr))
                    {
                        SignalUserSettingsError("Failed to set gateway address");
                    }
                    else
                    {
                        //Force a configuration check to pick up the changes we have just made
                        Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceEvent(TraceEventType.Error,
                        0,
                        "SetFixedGateway adapter {0}: exception {1}",
                        Id, e);
                    SignalUserSettingsError("Failed to set gateway address");
                }
            }
        }

        /// <summary>
        /// Unlike the other fixed setters, this one does not force a watcher check. In DHCP mode it
        /// refuses with a user error instead of writing.
        /// </summary>
        public void SetFixedDns(string[] dnsAddrs)
        {
            lock (updateLock)
            {
                try
                {
                    if (!DhcpMode)
                    {
                        if (!wmiAdapterHelper.SetFixedDns(dnsAddrs))
                        {
                            SignalUserSettingsError("Failed to set DNS address");
                        }
                    }
                    else
                    {
                        SignalUserSettingsError("Cannot set DNS address when in DHCP");
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceEvent(TraceEventType.Error,
                        0,
                        "SetFixedDns adapter {0}: exception {1}",
                        Id, e);
                    SignalUserSettingsError("Failed to set DNS address");
                }
            }
        }

        /// <summary>
        /// Needs InitialiseFromDetectedGuid first; with no helper, the call throws
        /// NullReferenceException.
        /// </summary>
        public ConfigManagerErrorCode GetConfigManagerErrorCode()
        {
            return wmiAdapterHelper.GetConfigManagerErrorCode();
        }

        /// <summary>
        /// Acts only when the flag changes, so repeated reports of the same state neither overwrite
        /// the message nor fire the event again. Entering a clash keeps a snapshot of the current
        /// IP settings in forcedSubnetSettings, taken by re-entering updateLock; leaving it resets
        /// that to null.
        /// </summary>
        public void SetSubnetClashStatus(bool newClashStatus, string clashReasonMessage)
        {
            lock (updateLock)
            {
                if (IpSubnetIsClashing != newClashStatus)
                {
                    forcedSubnetSettings = newClashStatus ? CurrentIpSettings : null;
                    IpSubnetIsClashing = newClashStatus;
                    IpSubnetClashErrorStr = clashReasonMessage;
                    FireSubnetIsClashingEvent();
                }
            }
        }

        #endregion

        #region Adapter Initialisation and Logic

        //Check for correct hardware initialisation
        private bool CheckForCorrectHardwareInitialisation(HwSettings hwSettings)
        {
            //Check we are available
            var available = (hwSettings.ConfigManagerErrCode == 0 && hwSettings.Availability == DeviceAvailablity.RunningOrFullPower);
            // Available means a config manager error code of 0 and availability
            // RunningOrFullPower. Anything else returns false without changing State.
            if (available)
            {
                //Signal that we are available for use
                State = InitState.InitialisedOk;

                //fire event
                lock (syncRootAdapterAvailabilityEvent)
                {
                    Trace.TraceEvent(TraceEventType.Verbose,
                        0,
                        "CheckForCorrectHardwareInitialisation marking adapter {0} as available", Id);

                    // Local time of the transition, set under the event lock just before
                    // subscribers are told.
                    DeviceAvailTimeStamp = DateTime.Now;
                    FireAdapterAvailabilityChangeEvent(AvailableForUse);
                }
            }

            return available;
        }

        //Validate the settings on first initialisation
        private void ValidateInitialSettings()
        {
            // Logs once after ValidateSettings loads the first snapshots. The warnings below
            // neither change State nor raise events.
            Trace.TraceEvent(TraceEventType.Information,
                0,
                "Interface '{0}' ({1}) initialised with {2} IP [\"{3}\" \"{4}\"] and connection state \"{5}\"",
                Id,
                ConnectionName,
                currentIpSettings.DhcpMode ? "DHCP" : "Static",
                currentIpSettings.IpAddr,
                currentIpSettings.NetMask,
                currentHwSettings.MediaConnectionStatus);

            if (currentHwSettings.ConfigManagerErrCode != 0)
            {
                Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "ValidateInitialSettings: adapter {0} has config manager error code of {1}",
                    Id, currentHwSettings.ConfigManagerErrCode);
            }

            if (currentHwSettings.LastErrorCode != 0)
            {
                Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "ValidateInitialSettings: adapter {0} has logical device error code of {1} '{2}'",
                    Id, currentHwSettings.LastErrorCode, currentHwSettings.ErrorDescription);
            }

            // These two checks apply only to the Lan adapter. An address equal to DefaultIpAddr
            // means loopback, which is what a rejected or missing address turns into.
            if (Id == NetAdapterId.Lan && !currentIpSettings.IpEnabled)
            {
                Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "ValidateInitialSettings: IP not enabled for adapter {0}",
                    Id);
            }

            if (Id == NetAdapterId.Lan && currentIpSettings.IpAddr.Equals(DefaultIpAddr))
            {
                Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "ValidateInitialSettings: adapter {0} initialised with default IP address {1}",
                    Id, currentIpSettings.IpAddr);
            }
        }

        #endregion

        #region Auto Settings Fix and IP Normalisation

        /// <summary>
        /// Any value IpAddressUtils.IsLegalAdapterIpv4Address rejects becomes DefaultIpAddr, so
        /// stored addresses are either accepted ones or the default.
        /// </summary>
        private string ValidateIpAddress(string ipAddress)
        {
            return IpAddressUtils.IsLegalAdapterIpv4Address(ipAddress) ? ipAddress : DefaultIpAddr;
        }

        // Bad status handling functions
        // If an adapter isn't able to become properly available because it fails to start or is disabled then we need to be able to do something 
        // about the problem as the user won't (generally) be aware of it.

        private void FixAdapterStatus(HwSettings hwSettings)
        {
            // The counter persists for the object's lifetime and counts every call, including the
            // disabled-device case. Trace for a device that cannot start: call 1 restarts it by
            // its own PnP id; call 2 disables and re-enables it, then does that same restart; call
            // 3 takes the USB path; calls 4 and 5 restart it again; call 6 marks it
            // InitialisationFailed.
            numAutoFixForBadStatusAttempts++;

            if (numAutoFixForBadStatusAttempts > MaxSettingsUpdateAttempts)
            {
                State = InitState.InitialisationFailed;
                Trace.TraceEvent(TraceEventType.Error,
                    0,
                    "FixAdapterStatus: giving up on adapter {0} after {1} initialisation attempts. Settings are: {2}",
                    Id, MaxSettingsUpdateAttempts, hwSettings);

                // Uses the same error channel as an IP conflict, so AdapterSettingsError
                // subscribers read the reason from LastOperatingSystemSettingsErrorStr.
                HasCriticalSettingsError = true;
                LastOperatingSystemSettingsErrorStr =
                    string.Format("An error occurred when setting up the {0} network adapter, you must restart the system to clear this problem",
                        Id);
                FireXProcSettingsErrorEvent();
                return;
            }

            // These two checks only log; the actions below are chosen by error code.
            if (hwSettings.Availability != DeviceAvailablity.RunningOrFullPower)
            {
                Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "FixAdapterStatus: adapter {0} has DeviceAvailablity '{1}'",
                    Id, hwSettings.Availability);
            }

            if (hwSettings.ConfigManagerErrCode != 0)
            {
                Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "FixAdapterStatus: adapter {0} has ConfigManagerErrorCode '{1}'",
                    Id, hwSettings.ConfigManagerErrCode);
            }

            //Specific actions to try and resolve problems after subsequent initialisation attempts

            if (hwSettings.ConfigManagerErrCode == ConfigManagerErrorCode.DeviceIsDisabled)
            {
                // The device is disabled, enabling it usually resolves things

                Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "FixAdapterStatus: re-enabling adapter {0} that is disabled",
                    Id);

                // A disabled device gets only this step, on every call until it comes up; the USB
                // and restart steps below are not reached.
                SetAdapterEnabled(true);

                return;
            }

            if (hwSettings.ConfigManagerErrCode == ConfigManagerErrorCode.DeviceCannotStart ||
                hwSettings.ConfigManagerErrCode == ConfigManagerErrorCode.InvalidOrError)
            {
                // Adapter is stuffed, try the simple hammer on attempt two
                if (numAutoFixForBadStatusAttempts == 2)
                {
                    Trace.TraceEvent(TraceEventType.Warning,
                    0,
                    "FixAdapterStatus: disabling and re-enabling adapter {0} with error state '{1}'",
                    Id, hwSettings.ConfigManagerErrCode);

                    SetAdapterEnabled(false);
                    SetAdapterEnabled(true);
                }

                // attempt three - restart the affected adapter 
                if (numAutoFixForBadStatusAttempts == 3)
                {
                    // Reads PnpDeviceId from the stored hardware snapshot, not from hwSettings.
                    // Adapters whose id lacks "USB" get no action on this attempt.
                    if (PnpDeviceId.Contains("USB"))
                    {
                        Trace.TraceEvent(TraceEventType.Warning,
                            0,
                            "FixAdapterStatus: restarting root hub for USB adapter {0} with error state '{1}'",
                            Id, hwSettings.ConfigManagerErrCode);

                        // Restarts the device named by this fixed path instead of the adapter's
                        // own PnP id.
                        ConfigDspAdapter.RestartAdapter("USB\\VID_2109&PID_2811\\");
                    }
                }
                else
                {
                    // Runs on every attempt other than the third, including the second after the
                    // disable and re-enable.
                    Trace.TraceEvent(TraceEventType.Warning,
                        0,
                        "FixAdapterStatus: trying to re-initialise adapter {0} with error state '{1}'",
                        Id, hwSettings.ConfigManagerErrCode);

                    ConfigDspAdapter.RestartAdapter(hwSettings.PnpDeviceId);
                }
            }
        }

        /// <summary>
        /// Fetches a new WMI object when none is held, then calls Get to reload its properties. On
        /// failure the object is disposed and cleared, so the next call starts by fetching a new
        /// one.
        /// </summary>
        private void RefreshAdapterManagementObject()
        {
            try
            {
                if (adapterManagementObject == null)
                {
                    Trace.TraceEvent(TraceEventType.Warning,
                        0,
                        "RefreshAdapterManagementObject: getting new WMI data for {0}",
                        Id);
                    adapterManagementObject = wmiAdapterHelper.GetHardwareManagementObjectClone();
                }

                adapterManagementObject.Get();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error,
                    0,
                    "RefreshAdapterManagementObject for {0} threw {1}",
                    Id, e);

                if (adapterManagementObject != null)
                {
                    adapterManagementObject.Dispose();
                    adapterManagementObject = null;
                }
            }
        }

        /// <summary>
        /// Called once the adapter first becomes available. Registering with SettingsChangeWatcher
        /// comes first, so later operating-system changes flow in through IAdapterChangeReceiver.
        /// The hardware and IP snapshots are then read directly and pushed through the same trigger
        /// methods, so the usual change events fire for the initial values. A failure is logged and
        /// State stays InitialisedOk.
        /// </summary>
        private void ValidateSettings()
        {
            try
            {
                Singleton<SettingsChangeWatcher>.Instance.AddChangeReceiver(this);

                //Process the hardware settings
                TriggerHardwareSettingsChangedEvent(wmiAdapterHelper.GetHwSettings());

                //Process the IP settings
                TriggerIpSettingsChangedEvent(configReader.GetIpSettings(GuidStr));

                ValidateInitialSettings();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error,
                    0,
                    "ValidateSettings exception {0}",
                    e);
            }
        }

        #endregion

        #region Diagnostic info

        #region Adapter config

        public NetAdapterId Id { get; }

        public string GuidStr { get; private set; }

        /// <summary>
        /// Set only inside this class: DetectedAndInitialising in InitialiseFromDetectedGuid,
        /// InitialisedOk when the hardware reports ready, InitialisationFailed when recovery
        /// attempts run out.
        /// </summary>
        public InitState State { get; private set; }

        /// <summary>
        /// True for every state except NotDetected, including InitialisationFailed.
        /// </summary>
        public bool HardwareDetected => State != InitState.NotDetected;

        public bool Initialising => State == InitState.DetectedAndInitialising;

        public bool AvailableForUse => State == InitState.InitialisedOk;

        /// <summary>
        /// Reads through CurrentHwSettings, so each access builds a new snapshot under
        /// hwSettingsLock.
        /// </summary>
        public string ConnectionName => CurrentHwSettings.NetConnectionId;

        public string HardwareName => CurrentHwSettings.Description;

        public string PnpDeviceId => CurrentHwSettings.PnpDeviceId;

        public DateTime? DeviceAvailTimeStamp { get; private set; }

        /// <summary>
        /// Returns a new IpSettings built under updateLock, so callers never receive the stored
        /// instance itself.
        /// </summary>
        public IpSettings CurrentIpSettings
        {
            get
            {
                lock (updateLock)
                {
                    return new IpSettings(currentIpSettings);
                }
            }
        }

        public HwSettings CurrentHwSettings
        {
            get
            {
                lock (hwSettingsLock)
                {
                    return new HwSettings(currentHwSettings);
                }
            }
        }

        /// <summary>
        /// Holds the message from the most recent failed setter call.
        /// </summary>
        public string LastUISettingErrorStr { get; private set; }

        public string LastOperatingSystemSettingsErrorStr { get; private set; }

        public string IpSubnetClashErrorStr { get; private set; }

        /// <summary>
        /// Set by an IP address conflict or by FixAdapterStatus giving up, and reassigned from the
        /// conflict flag on every IP update.
        /// </summary>
        public bool HasCriticalSettingsError { get; private set; }

        public bool IpSubnetIsClashing { get; private set; }

        /// <summary>
        ///     Indicates that the adapter is in the process of restarting
        /// </summary>
        public bool IsRestarting => wmiAdapterHelper.IsRestarting;

        #endregion

        #region Adapter settings

        /// <summary>
        /// Hardware-backed values read CurrentHwSettings and IP-backed ones read CurrentIpSettings,
        /// each a separate snapshot, so two properties read in a row can come from different
        /// updates.
        /// </summary>
        public bool Enabled => CurrentHwSettings.Enabled;

        public bool MediaConnected => CurrentHwSettings.BoolMediaConnectionStatus;

        public string MacAddress => CurrentHwSettings.MacAddress;

        public bool IpEnabled => CurrentIpSettings.IpEnabled;

        /// <summary>
        /// Addresses pass ValidateIpAddress before being stored, so an unusable reported address
        /// reads as DefaultIpAddr.
        /// </summary>
        public string IpAddress => CurrentIpSettings.IpAddr;

        public string SubNetmask => CurrentIpSettings.NetMask;

        public string DnsAddresses => CurrentIpSettings.DnsAddrs;

        public string Gateway => CurrentIpSettings.Gateway;

        public bool DhcpMode => CurrentIpSettings.DhcpMode;

        #endregion

        /// <summary>
        /// hwSettingsLock guards currentHwSettings and the hardware event list.
        /// syncRootAdapterAvailabilityEvent guards the availability event list and is held while
        /// availability is announced.
        /// </summary>
        private readonly object hwSettingsLock = new object();
        private readonly object syncRootAdapterAvailabilityEvent = new object();

        /// <summary>
        /// Reads IP settings by GUID for ValidateSettings; writes go through wmiAdapterHelper
        /// instead.
        /// </summary>
        private readonly NetworkInterfaceUtils configReader = new NetworkInterfaceUtils();

        /// <summary>
        /// Used for all IP adapter write actions
        /// </summary>
        private AdapterWmiConfig wmiAdapterHelper;

        #endregion

        #region Monitor console output

        /// <summary>
        /// Holding updateLock keeps IP updates from landing between lines of the dump. Hardware
        /// values are guarded by hwSettingsLock instead and may still change during it.
        /// </summary>
        public void WriteConfigToConsole()
        {
            lock (updateLock)
            {
                Console.WriteLine("Adapter type : " + Id);
                Console.WriteLine("InitState    : {0}", State);
                Console.WriteLine("Subnet clash : {0}", IpSubnetIsClashing);
                Console.WriteLine("System Name  : " + ConnectionName);
                Console.WriteLine("Hardware     : " + HardwareName);
                Console.WriteLine("GUID         : " + GuidStr);
                Console.WriteLine("PnP ID       : " + PnpDeviceId);
                Console.WriteLine("Enabled      : " + Enabled);
                Console.WriteLine("Mode         : {0}", DhcpMode ? "DHCP" : "FIXED");
                Console.WriteLine("Media state  : {0}", MediaConnected ? "Connected" : "Not connected or unknown");
                Console.WriteLine("IP Enabled   : {0}", IpEnabled ? "YES" : "NO");
                Console.WriteLine("IP address   : {0}", IpAddress ?? "none");
                Console.WriteLine("subnet mask  : {0}", SubNetmask ?? "none");
                Console.WriteLine("DNS address  : {0}", DnsAddresses ?? "none");
                Console.WriteLine("Gateway      : {0}", Gateway ?? "none");
                Console.WriteLine("Device info  : \n{0}", CurrentHwSettings);
            }
        }

        /// <summary>
        /// Needs InitialiseFromDetectedGuid first, as it dereferences the helper.
        /// </summary>
        public void WriteWmiInfoToConsole()
        {
            wmiAdapterHelper.WriteWmiHarwareInfoToConsole();
            wmiAdapterHelper.WriteWmiConfigInfoToConsole();
        }

        public override string ToString()
        {
            // Pads Id to 14 characters and the address to 15, the length of the longest dotted
            // IPv4 address. Both media labels are 12 characters long, so rows from several
            // adapters line up in columns.
            return String.Format("{0,14} {1,15} {2} '{3}' '{4}'",
                Id,
                IpAddress ?? "No IP Addr",
                MediaConnected ? "   Connected" : "Disconnected",
                HardwareName,
                ConnectionName);
        }
        #endregion
    }
}
