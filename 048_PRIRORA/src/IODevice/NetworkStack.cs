/*
 * Generic lookup base for enum keys whose factories map throws NotSupportedException when read,
 * for any TEnum.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;

namespace IODevice
{
	abstract class NetworkStack<TEnum> : ParameterFactoryLookup<TEnum> where TEnum : struct
	{
		protected internal override Dictionary<TEnum, Type> ParameterFactories => throw new NotSupportedException();
	}
}
