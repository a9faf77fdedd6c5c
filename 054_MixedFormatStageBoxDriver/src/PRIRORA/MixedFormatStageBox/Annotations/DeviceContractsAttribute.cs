using System;

namespace PRIRORA.MixedFormatStageBox.Annotations
{
    /// <summary>
    /// Marks a mixed-format stage box driver; nothing reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DeviceContractsAttribute : Attribute
    {
    }
}
