namespace IODevice
{
	using PRIRORA.IODevice.Control;
	using System;


	/// <summary>
	/// Represent a <see cref="ParameterFactoryLookup"/> whose members should not be used.
	/// </summary>
	internal abstract class ConditionLoader : ParameterFactoryLookup
	{
		/// <summary>
		/// Derived lookups must not be composed into BookmarkProvider, whose key selector reads
		/// ProcessDevice.
		/// </summary>
		protected ConditionLoader()
		{
		}

		/// <summary>
		/// Not supported; reading it throws a <see cref="NotSupportedException"/>.
		/// </summary>
		/// <exception cref="NotSupportedException">Should not be used</exception>
		internal override Type ProcessDevice
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Not supported; always throws a <see cref="NotSupportedException"/>.
		/// </summary>
		/// <param name="name">The name of an enumeration member.</param>
		/// <returns>Never returns.</returns>
		/// <exception cref="NotSupportedException">Should not be used</exception>
		internal override Type FormatMenuItem(string name)
		{
			throw new NotSupportedException();
		}
	}
}
