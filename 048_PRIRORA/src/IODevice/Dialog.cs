/*
 * Implements IHasDeviceIO with a DeviceIOCollections getter that throws NotSupportedException
 * whenever it is read.
 */
namespace IODevice
{
	using PRIRORA.IODevice;
	using PRIRORA.SolraLor.Connections;
	using System;
	using System.Collections.Generic;

	internal abstract class Dialog : IHasDeviceIO
	{
		protected Dialog()
		{
		}

		/// <summary>
		/// When read produces an exception.
		/// </summary>
		public IEnumerable<DeviceIOCollection> DeviceIOCollections
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}
}
