/*
 * Abstract base implementing IProvidesLocalHostName explicitly. Subclasses must declare the
 * LocalHostNameChanged event.
 */
using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
	internal abstract class RegistryLayoutBuilderType : IProvidesLocalHostName
	{
		protected RegistryLayoutBuilderType()
		{
		}

		string IProvidesLocalHostName.LocalHostName
		{
			get
			{
				throw new Exception();
			}
		}

		public abstract event EventHandler LocalHostNameChanged;
	}
}
