using System;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Names the device classification a driver or view-model handler class stands for; a handler
    /// may carry several.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DeviceClassificationAttribute : Attribute
    {
        public DeviceClassificationAttribute(string modelName, bool domainBased = false)
        {
            Classification = new Classification(modelName, domainBased);
        }

        public Classification Classification { get; }
    }
}
