/*
 * Local host environment base whose two explicitly implemented properties both throw
 * NotSupportedException when read through the interface.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;

namespace IODevice
{
	abstract class WindowCollection : ISpecifiesLocalHostEnvironment
	{
		HostID ISpecifiesLocalHostEnvironment.LocalHostId => throw new NotSupportedException();

		SampleRateStatus ISpecifiesLocalHostEnvironment.SampleRateStatus => throw new NotSupportedException();
	}
}
