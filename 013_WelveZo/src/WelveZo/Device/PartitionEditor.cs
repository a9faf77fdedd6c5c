using System;
using DanteFacade;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    /// A device lookup that isolates from the main application.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This type is thread-safe.
    /// </para>
    /// </remarks>
    internal abstract class PartitionEditor : ILooksUpDevices
    {
        /// <summary>
        /// Both lookups throw, so this type cannot be used as a device lookup unless a derived type
        /// reaches the devices some other way.
        /// </summary>
        IxsaRio[] ILooksUpDevices.AllDevices => throw new NotSupportedException();

        IxsaRio[] ILooksUpDevices.GetDevices(DeviceId id)
        {
            throw new NotSupportedException();
        }
    }
}
