using System.Runtime.Serialization;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Settings object to save and restore the state of a <see cref="DanteD2DDevice"/> and
    /// any associated structures. Saving settings therefore uses polymorphic serialization.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Capabilities))]
    [KnownType(typeof(DanteDeviceChannelsSnapshot))]
    [KnownType(typeof(Snapshot))]
    [KnownType(typeof(SubHostId))]
    public class DanteDeviceSettings : DeviceSettings, IHasCapabilities
    {
        /// <summary>
        /// Known types must be registered before the first serialisation or deserialisation, so
        /// they are registered from the static constructor, which runs before any other member of
        /// this type is used.
        /// </summary>
        static DanteDeviceSettings()
        {
            AddKnownTypes(new[] {typeof(DanteDeviceSettings)});
            // AnalogueInputMode and OwnershipState values can appear inside snapshots. Without
            // these types the polymorphic serialiser would reject those snapshots.
            Snapshot.AddKnownTypes(new[] {typeof(AnalogueInputMode), typeof(OwnershipState)});
        }

        #region Data Members

        /// <summary>
        /// <see cref="Snapshot"/> of the container device's snapshottable state.
        /// </summary>
        [DataMember]
        public Snapshot DeviceSnapshot { get; set; }

        /// <summary>
        /// <see cref="Snapshot"/> of the container device's <see cref="DanteDeviceIO"/> children.
        /// </summary>
        [DataMember]
        public DanteDeviceChannelsSnapshot ChannelsSnapshot { get; set; }

        /// <summary>
        /// <see cref="PRIRORA.NetworkTypes.IODevice.Capabilities"/> of the container device.
        /// </summary>
        [DataMember]
        public Capabilities Capabilities { get; set; }

        #endregion
    }
}
