using System;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.TempestDante.IODevice.Construction {
	/// <summary>
	/// Builds drivers from a Host domain description. Callers should check IsReady first and watch
	/// IsReadyChanged.
	/// </summary>
	public interface IBuildsDeviceDriversFromDomainSchema {

		/// <summary>
		///     upsert a device driver which matches the <see cref="hostDomain"/> using (effectively) <see cref="HostDomain.GetHost"/>
		/// </summary>
		/// <param name="hostDomain"></param>
		/// <returns>
		///     <value langword="true"/>
		///     if this instance is responsible for the
		///     supplied <paramref name="hostDomain"/>
		///     and a driver was found or created.
		///     </returns>
		bool BuildDeviceDriverFromDomainSchema(Host hostDomain);

		/// <summary>
		/// False while the builder cannot yet build. IsReadyChanged fires when this changes.
		/// </summary>
		bool IsReady { get; }

		event EventHandler IsReadyChanged;
	}
}
