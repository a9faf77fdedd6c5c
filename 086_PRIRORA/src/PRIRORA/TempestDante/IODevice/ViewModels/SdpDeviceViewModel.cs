/*
 * Holds the display strings for one SDP session description and tells bindings when any of them
 * change. Update copies in an SdpDeviceInformation snapshot, turning the channel count into text
 * and the sample rate into its description. It reports whether anything differed, which
 * SdpDeviceMonitor uses to decide whether to raise its own change event. Each property raises
 * PropertyChanged only when its value actually changes.
 */
using System;

using global::PRIRORA.NetworkTypes;
using global::PRIRORA.NetworkTypes.IODevice;

using global::PRIRORA.UIFramework.Assigner;

using global::PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public class SdpDeviceViewModel : ContainerViewModel
    {
        /// <summary>
        /// All fields start as empty strings, so comparisons never meet a null stored value. A
        /// fresh instance therefore reports a change on its first Update unless every incoming
        /// value is also empty.
        /// </summary>
        private string name = string.Empty;
        private string sessionInformation = string.Empty;
        private string sessionAddress = string.Empty;
        private string sessionId = string.Empty;
        private string sessionNumChannels = string.Empty;
        private string sessionSampleRate = string.Empty;
        private string sessionClockDomain = string.Empty;
        private string primaryDestinationAddress = string.Empty;
        private string secondaryDestinationAddress = string.Empty;

        public SdpDeviceViewModel() {}

        /// <summary>
        /// Every setter here follows one pattern: it calls Equals on the incoming value, so
        /// assigning null throws NullReferenceException. Assigning an ordinally equal string raises
        /// no notification.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                if (!value.Equals(name))
                {
                    name = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SessionInformation
        {
            get
            {
                return sessionInformation;
            }

            set
            {
                if (!value.Equals(sessionInformation))
                {
                    sessionInformation = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SessionAddress
        {
            get
            {
                return sessionAddress;
            }

            set
            {
                if (!value.Equals(sessionAddress))
                {
                    sessionAddress = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SessionId
        {
            get
            {
                return sessionId;
            }

            set
            {
                if (!value.Equals(sessionId))
                {
                    sessionId = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SessionNumChannels
        {
            get
            {
                return sessionNumChannels;
            }

            set
            {
                if (!value.Equals(sessionNumChannels))
                {
                    sessionNumChannels = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SessionSampleRate
        {
            get
            {
                return sessionSampleRate;
            }

            set
            {
                if (!value.Equals(sessionSampleRate))
                {
                    sessionSampleRate = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SessionClockDomain
        {
            get
            {
                return sessionClockDomain;
            }

            set
            {
                if (!value.Equals(sessionClockDomain))
                {
                    sessionClockDomain = value;
                    OnPropertyChanged();
                }
            }
        }

        public string PrimaryDestinationAddress
        {
            get
            {
                return primaryDestinationAddress;
            }

            set
            {
                if (!value.Equals(primaryDestinationAddress))
                {
                    primaryDestinationAddress = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SecondaryDestinationAddress
        {
            get
            {
                return secondaryDestinationAddress;
            }

            set
            {
                if (!value.Equals(secondaryDestinationAddress))
                {
                    secondaryDestinationAddress = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool Update(SdpDeviceInformation sdpDeviceInformation)
        {
            // When the helper's result is null, ToDescription is skipped through ?. and the stored
            // text becomes an empty string.
            string newSampleRate = ((SampleRate?)SampleRateHelper.ConvertToSampleRate(sdpDeviceInformation.SessionSampleRate))?.ToDescription() ?? string.Empty;
            // The count is kept as text, for example 8 becomes "8", so it compares as a string
            // with SessionNumChannels.
            string newNumChannels = sdpDeviceInformation.SessionNumChannels.ToString();

            // Computed before any assignment, because the setters below overwrite the values being
            // compared. The || chain stops at the first difference. Each incoming string must be
            // non-null, since Equals is called on it.
            bool hasChanged =
                !sdpDeviceInformation.Name.Equals(Name) ||
                !sdpDeviceInformation.SessionInformation.Equals(SessionInformation) ||
                !sdpDeviceInformation.SessionAddress.Equals(SessionAddress) ||
                !sdpDeviceInformation.SessionId.Equals(SessionId) ||
                !newNumChannels.Equals(SessionNumChannels) ||
                !newSampleRate.Equals(SessionSampleRate) ||
                !sdpDeviceInformation.SessionClockDomain.Equals(SessionClockDomain) ||
                !sdpDeviceInformation.PrimaryDestinationAddress.Equals(PrimaryDestinationAddress) ||
                !sdpDeviceInformation.SecondaryDestinationAddress.Equals(SecondaryDestinationAddress);

            // All nine values are assigned even when only one differed. The setters suppress
            // unchanged ones, so a change to a single field raises a single PropertyChanged.
            Name = sdpDeviceInformation.Name;
            SessionInformation = sdpDeviceInformation.SessionInformation;
            SessionAddress = sdpDeviceInformation.SessionAddress;
            SessionId = sdpDeviceInformation.SessionId;
            SessionNumChannels = newNumChannels;
            SessionSampleRate = newSampleRate;
            SessionClockDomain = sdpDeviceInformation.SessionClockDomain;
            PrimaryDestinationAddress = sdpDeviceInformation.PrimaryDestinationAddress;
            SecondaryDestinationAddress = sdpDeviceInformation.SecondaryDestinationAddress;

            // Example: if only the sample rate moved, this returns true and only SessionSampleRate
            // has notified.
            return hasChanged;
        }
    }
}
