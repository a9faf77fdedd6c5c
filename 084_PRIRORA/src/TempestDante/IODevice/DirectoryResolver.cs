/*
 * Abstract base for a driver builder that reports only readiness, through IsReady and
 * IsReadyChanged. Building a driver from a domain schema through the interface always throws
 * NotSupportedException.
 */
using System;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace TempestDante.IODevice
{
	internal abstract class DirectoryResolver : IBuildsDeviceDriversFromDomainSchema
	{
		protected DirectoryResolver () { }

		#region IBuildsDeviceDriversFromDomainSchema implementation
		public abstract bool IsReady { get; }

		public abstract event EventHandler IsReadyChanged;

		/// <summary>
		/// NOT SUPPORTED.
		/// </summary>
		bool IBuildsDeviceDriversFromDomainSchema.BuildDeviceDriverFromDomainSchema (Host host)
		{
			throw new NotSupportedException ();
		}
		#endregion
	}
}
