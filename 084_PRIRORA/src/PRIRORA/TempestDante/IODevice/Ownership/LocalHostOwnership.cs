/*
 * Produces the Owner that represents this host, named by the configured ownership name when one is
 * set and by the machine name otherwise. For a shared configured ownership the owner ID comes from
 * the shared instance ID; otherwise it comes from the ConMon client's instance ID. Owners built
 * from the unconfigured machine name are cached per name under a lock, so later calls skip the
 * ConMon lookup. Any failure yields null after an error trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using DanteFacade;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Severity;
using PRIRORA.TempestDante.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>
    ///     Determines the owner of the local host.
    /// </summary>
    public sealed class LocalHostOwnership
    {
        /// <summary>
        /// Created on first access of Instance, and Lazy's default mode makes that creation
        /// thread-safe.
        /// </summary>
        private static readonly Lazy<LocalHostOwnership> LazyInstance = new Lazy<LocalHostOwnership>(() => new LocalHostOwnership());
        private static readonly TraceSource Log = new SeverityTraceSource("TempestDante.IODevice.Ownership.LocalHostOwnership", SourceLevels.Information);
        /// <summary>
        /// Keyed by owner name. It holds only owners built from the machine name, because
        /// configured names are never stored.
        /// </summary>
        private readonly Dictionary<string, Owner> ownerCache = new Dictionary<string, Owner>();
        private readonly object cacheLock = new object();

        private LocalHostOwnership()
        {
        }

        /// <summary>Gets the instance of the class.</summary>
        /// <value>The instance of the class.</value>
        public static LocalHostOwnership Instance => LazyInstance.Value;

        private static string MachineName => ProcessUtil.MachineName;

        /// <summary>
        ///     Builds the owner based on the local host ownership.
        /// </summary>
        /// <returns>The owner, or <c>NULL</c> if it failed.</returns>
        public Owner BuildOwner()
        {
            string name = MachineName;
            bool isShared = false;
            bool isConfigured = false;
            string configuredName = ConfiguredOwnershipProvider.Instance.OwnershipName;
            // A null or empty configured name falls back to the machine name. The shared flag is
            // only read when a name is configured, so isShared implies isConfigured.
            if (!string.IsNullOrEmpty(configuredName))
            {
                name = configuredName;
                isShared = ConfiguredOwnershipProvider.Instance.IsOwnershipShared;
                isConfigured = true;
            }
            lock (cacheLock)
            {
                // The cache is consulted before the ConMon client check, so a cached owner is
                // returned even while the client is unavailable. Configured names always bypass
                // the cache and are rebuilt on every call.
                if (!isConfigured && !isShared && ownerCache.TryGetValue(name, out Owner cachedOwner))
                {
                    return cachedOwner;
                }
            }

            IProvidesConMonClient clientProvider = ConMonClientProvider.Instance;
            // With no provider or no available client there is no instance ID to build from, so
            // the method falls through to the final return of null.
            if (clientProvider != null && clientProvider.ClientIsAvailable)
            {
                if (!OwnerName.StringDefinesValidName(name))
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "Machine name is not valid for ownership: \"" + name + "\".");
                    return null;
                }

                OwnerName ownerName = new OwnerName(name);
                OwnerId ownerId;
                if (isShared)
                {
                    // Every shared owner gets the same ID from the fixed shared instance ID,
                    // independent of this host's ConMon client.
                    OwnerId sharedOwnerId = new OwnerId(ConfiguredOwnershipProvider.SharedDanteInstanceId);
                    ownerId = sharedOwnerId;
                }
                else
                {
                    InstanceId instanceId = clientProvider.Client.InstanceId;
                    if (instanceId == null)
                    {
                        Log.TraceEvent(TraceEventType.Error, 0, "Could not get the ConMon client instance ID.");
                        return null;
                    }
                    if (!instanceId.IsValid)
                    {
                        Log.TraceEvent(TraceEventType.Error, 0, "The ConMon client instance ID is not valid.");
                        return null;
                    }

                    // A null result from this conversion is caught by the check below.
                    ownerId = instanceId.ToOwnerId();
                }

                if (ownerId == null)
                {
                    Log.TraceEvent(TraceEventType.Error, 0,
                        "Could not get the owner ID from the ConMon client instance ID.");
                    return null;
                }

                Log.TraceEvent(TraceEventType.Verbose, 0,
                    string.Format("Local host owner is: (Name: \"{0}\", ID: {1}).", name, ownerId));
                Owner owner = new Owner(ownerId, ownerName, 0u);
                // The lock is not held while the owner is built, so concurrent first calls may
                // each build one, and the last store replaces the earlier entry.
                lock (cacheLock)
                {
                    if (!isConfigured && !isShared)
                    {
                        ownerCache[name] = owner;
                    }
                }

                return owner;
            }

            return null;
        }
    }
}
