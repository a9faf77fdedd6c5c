/*
 * A DeviceIOBuilder whose sealed BuildDeviceIO ignores the profile and returns an empty array.
 */
namespace IODevice
{
	using PRIRORA.IODevice;
	using PRIRORA.SolraLor;


	internal abstract class StubContext : DeviceIOBuilder
	{
		public abstract void Dispose();

		protected StubContext()
		{
		}

		public sealed override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
		{
			return new DeviceIO[0];
		}
	}
}
