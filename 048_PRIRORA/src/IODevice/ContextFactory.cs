/*
 * Device IO builder base whose sealed build override always returns an empty array, ignoring the
 * profile.
 */
using PRIRORA.SolraLor;

namespace IODevice;

abstract class ContextFactory : PRIRORA.IODevice.DeviceIOBuilder
{
	protected ContextFactory()
	{ }

	public sealed override PRIRORA.IODevice.DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile) => new PRIRORA.IODevice.DeviceIO[0];
}
