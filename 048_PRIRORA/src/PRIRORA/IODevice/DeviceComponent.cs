/*
 * Disposable base: Dispose calls the virtual Dispose(true), which subclasses override; the base
 * version does nothing.
 */
using System;

namespace PRIRORA.IODevice
{
	public abstract class DeviceComponent : IDisposable
	{
		protected DeviceComponent()
		{ }

		public void Dispose() => Dispose(true);

		protected virtual void Dispose(bool disposing)
		{ }
	}
}
