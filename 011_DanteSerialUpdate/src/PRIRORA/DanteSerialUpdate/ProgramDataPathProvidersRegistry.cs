using System;
using System.Collections.Generic;

namespace PRIRORA.DanteSerialUpdate
{
	/// <summary>
	///     Registry of IProvidesProgramDataPath objects.
	/// </summary>
	public sealed class ProgramDataPathProvidersRegistry
	{
		private readonly List<IProvidesProgramDataPath> providers = new List<IProvidesProgramDataPath>();
		private readonly object providersLock = new object();

		private ProgramDataPathProvidersRegistry() // enforce singleton
		{
		}

		/// <summary>
		/// Lazy gives thread-safe one-time creation on first access of Instance.
		/// </summary>
		private static readonly Lazy<ProgramDataPathProvidersRegistry> instance = new Lazy<ProgramDataPathProvidersRegistry>(() => new ProgramDataPathProvidersRegistry());

		/// <summary>
		///     Get the ProgramDataPathProvidersRegistry singleton instance.
		/// </summary>
		public static ProgramDataPathProvidersRegistry Instance => instance.Value;

		/// <summary>
		///     Get (internal array copy of) all registered IProvidesProgramDataPath objects.
		/// </summary>
		public IProvidesProgramDataPath[] All
		{
			get
			{
				lock (providersLock)
				{
					// Returns a snapshot so callers can enumerate without holding the lock while
					// Register runs concurrently.
					return providers.ToArray();
				}
			}
		}

		/// <summary>
		///     Add a provider to the registry.
		/// </summary>
		/// <param name="provider">Add provider to the registry.</param>
		public void Register(IProvidesProgramDataPath provider)
		{
			lock (providersLock)
			{
				// Duplicates are not checked; registering the same provider twice adds it twice.
				providers.Add(provider);
			}
		}
	}
}
