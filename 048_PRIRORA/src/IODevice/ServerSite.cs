namespace IODevice
{
	using PRIRORA.IODevice;
	using PRIRORA.UtilsLib;
	using System;


	abstract class ServerSite : IEnvironment
	{
		protected ServerSite()
		{
		}

		/// <summary>
		/// When read produces an exception.
		/// </summary>
		public Container Services
		{
			// Any service lookup through this environment throws.
			get
			{
				throw new NotSupportedException();
			}
		}
	}
}
