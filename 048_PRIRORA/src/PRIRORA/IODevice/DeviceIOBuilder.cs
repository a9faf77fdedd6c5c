/*
 * Disposable base whose subclasses turn an IO family profile into DeviceIO arrays.
 */
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice
{
    public abstract class DeviceIOBuilder : DisposableObject
    {
        public abstract DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile);
    }
}
