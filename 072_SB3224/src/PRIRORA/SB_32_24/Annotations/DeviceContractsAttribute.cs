using System;

namespace PRIRORA.SB_32_24.Annotations
{
    /// <summary>
    /// Marks a driver class as declaring the device contracts of this unit. Nothing reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DeviceContractsAttribute : Attribute
    {
    }
}
