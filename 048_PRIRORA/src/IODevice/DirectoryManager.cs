/*
 * Lookup base whose two overrides both throw NotSupportedException, so any call through them
 * fails.
 */
using System;
using PRIRORA.IODevice.Control;

namespace IODevice
{
	abstract class DirectoryManager : ParameterFactoryLookup
	{
		internal override Type JoinPlugin => throw new NotSupportedException();

		internal override Type AddWindow(string name) => throw new NotSupportedException();
	}
}
