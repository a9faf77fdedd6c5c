namespace IODevice
{
	using PRIRORA.IODevice.Control;
	using PRIRORA.IODevice.Parameter;
	using System;
	using System.ComponentModel.Composition;


	/// <summary>
	/// Represent a <see cref="ParameterFactory"/> meant to provide a different <see cref="ParameterFactory"/>.  The
	/// <see cref="Build(ParameterContext, Object[])"/> method should not be used for this type of factory.
	/// </summary>
	internal abstract class ReferenceProvider : ParameterFactory
	{
		/// <summary>
		/// Derived types exist only to supply another factory, never to build parameters.
		/// </summary>
		protected ReferenceProvider()
		{
		}

		/// <summary>
		/// Not supported; always throws a <see cref="NotSupportedException"/>.
		/// </summary>
		/// <param name="context">The parameter context.</param>
		/// <param name="behaviours">The array of user-defined attributes to build on.</param>
		/// <returns>Never returns.</returns>
		/// <exception cref="NotSupportedException">Should not be used</exception>
		protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
		{
			throw new NotSupportedException();
		}
	}
}
