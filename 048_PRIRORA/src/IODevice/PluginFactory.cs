namespace IODevice
{
	using PRIRORA.IODevice.Control;
	using PRIRORA.IODevice.Parameter;
	using System;
	using System.Collections.Generic;


	/// <summary>
	/// Represent a <see cref="ParameterFactoryLookup{T}"/> keyed by an enumeration type whose factory map should
	/// not be used.
	/// </summary>
	/// <typeparam name="TEnum">
	/// The enumeration type whose members are mapped to parameter factory types.
	/// </typeparam>
	internal abstract class PluginFactory<TEnum> : ParameterFactoryLookup<TEnum>
		where TEnum : struct
	{
		/// <summary>
		/// Derived types must override anything that reads ParameterFactories.
		/// </summary>
		protected PluginFactory()
		{
		}

		/// <value>
		/// Not supported; reading it throws a <see cref="NotSupportedException"/>.
		/// </value>
		/// <exception cref="NotSupportedException">Should not be used</exception>
		protected internal override Dictionary<TEnum, Type> ParameterFactories
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}
}
