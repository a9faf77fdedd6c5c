/*
 * Holds an immutable snapshot of a browsed device's name, device ID, model ID and manufacturer ID.
 * Create builds one from a browsing Device and returns null when the name or device ID is missing.
 * None is a separate shared instance with every field unset, and ToString reports it as "None".
 */
using System.Text;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    public class BrowsedDeviceProperties
    {
        private readonly string name;
        private readonly DeviceId deviceId;
        private readonly Id64 modelId;
        private readonly string manufacturerId;

        /// <summary>
        ///     Special null-like empty BrowsedDeviceProperties object
        /// </summary>
        public static readonly BrowsedDeviceProperties None = new BrowsedDeviceProperties();

        /// <summary>
        /// Used only for None, so all fields stay at their defaults.
        /// </summary>
        private BrowsedDeviceProperties()
        {
        }

        public BrowsedDeviceProperties(string name, DeviceId deviceId, Id64 modelId, string manufacturerId)
        {
            PriroraAssert.Assert(name != null, nameof(name) + " != null");
            PriroraAssert.Assert(deviceId != null, nameof(deviceId) + " != null");

            this.name = name;
            this.deviceId = deviceId;
            this.modelId = modelId;
            this.manufacturerId = manufacturerId;
        }

        /// <summary>
        /// Returns null rather than None when data is missing, so callers see two distinct empty
        /// outcomes.
        /// </summary>
        internal static BrowsedDeviceProperties Create(Device domain)
        {
            string browsedName = domain.Name;
            if (browsedName == null)
            {
                return null;
            }

            DeviceId browsedDeviceId = domain.SafelyGetDeviceId();
            if (browsedDeviceId == null)
            {
                return null;
            }

            return new BrowsedDeviceProperties(browsedName, browsedDeviceId, domain.ModelId, domain.ManufacturerIdCharsAsString);
        }

        public string Name => this.name;
        public DeviceId DeviceId => this.deviceId;
        public Id64 ModelId => this.modelId;
        public string ManufacturerId => this.manufacturerId;

        public override string ToString()
        {
            // Reference comparison, since the class does not overload ==, so only the shared None
            // instance matches.
            if (this == None)
            {
                return "None";
            }

            // Produces "name deviceId modelId" and substitutes "<no model ID>" when ModelId is
            // null. ManufacturerId is not included.
            return new StringBuilder()
                .Append(this.Name)
                .Append(" ")
                .Append(this.DeviceId)
                .Append(" ")
                .Append(this.ModelId ?? (object)"<no model ID>")
                .ToString();
        }
    }
}
