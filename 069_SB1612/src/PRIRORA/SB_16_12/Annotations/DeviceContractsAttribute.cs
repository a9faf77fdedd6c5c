using System;

namespace PRIRORA.SB_16_12.Annotations
{
    /// <summary>
    /// Marks a device driver class that implements the device's contracts. Nothing reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DeviceContractsAttribute : Attribute
    {
    }
}
