/*
 * Device IO holder whose collections property throws NotSupportedException on every read.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice;

namespace IODevice;

abstract class EmulatorSet : IHasDeviceIO
{
	public IEnumerable<DeviceIOCollection> DeviceIOCollections => throw new NotSupportedException();
}
