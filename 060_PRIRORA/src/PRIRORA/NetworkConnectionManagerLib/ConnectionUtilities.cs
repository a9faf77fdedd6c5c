/*
 * Chooses which audio server the running component should use by looking up its component type,
 * read from the network database singleton, in two fixed sets. The recording set is checked before
 * the live set. A type found in neither set falls back to the live server and logs an error trace,
 * so callers always get a value and never an exception from this lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkConnectionManagerLib
{
    /// <summary>
    ///     Provides utilities for Network Connections.
    /// </summary>
    public static class ConnectionUtilities
    {
        #region Fields

        /// <summary>
        ///     Trace source for connection utilities.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ConnectionUtilities");

        /// <summary>
        ///     HashSet of Components that use the Recording Audio Server.
        /// </summary>
        private static readonly HashSet<NetworkComponentType> recordingAudioServerComponents = new HashSet<NetworkComponentType>
        {
            NetworkComponentType.ConnectionManager,
            NetworkComponentType.Caption,
            NetworkComponentType.RecordingAudioServer,
            NetworkComponentType.EmailProxyManager,
            NetworkComponentType.FavoritesManager,
            NetworkComponentType.IntelligentSpellServer,
            NetworkComponentType.IntegrationManager,
            NetworkComponentType.MacroServer,
            NetworkComponentType.Mapper,
            NetworkComponentType.Mic,
            NetworkComponentType.MicManager,
            NetworkComponentType.MonitorManager,
            NetworkComponentType.NetCommands,
            NetworkComponentType.NotificationManager,
            NetworkComponentType.ProfileBroker,
            NetworkComponentType.ProfileManager,
            NetworkComponentType.PTTServer,
            NetworkComponentType.ServerManager,
            NetworkComponentType.Sleep,
            NetworkComponentType.WakeUp
        };

        /// <summary>
        ///     HashSet of Components that use the Live Audio Server.
        /// </summary>
        private static readonly HashSet<NetworkComponentType> liveAudioServerComponents = new HashSet<NetworkComponentType>
        {
            NetworkComponentType.AudioDevice,
            NetworkComponentType.AudioIn,
            NetworkComponentType.LiveAudioServer,
            NetworkComponentType.EarphoneBox,
            NetworkComponentType.Headphone,
            NetworkComponentType.MicBox,
            NetworkComponentType.UniDir,
            NetworkComponentType.Transcribe,
            NetworkComponentType.Dictaphone1
        };

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns RecordingAudioServer or LiveAudioServer for the current component; reads
        /// NetworkDatabase.Instance.ComponentType, so the database instance must already hold this
        /// process's type.
        /// </summary>
        public static NetworkComponentType MyAudioServerType()
        {
            // The default is the value returned for an unlisted type, since only the recognised
            // branches overwrite it.
            var audioType = NetworkComponentType.LiveAudioServer;

            // For example, a Mapper component matches here and gets RecordingAudioServer.
            if (recordingAudioServerComponents.Contains(NetworkDatabase.Instance.ComponentType))
            {
                // Because this test comes first, a type added to both sets would resolve to the
                // recording server.
                audioType = NetworkComponentType.RecordingAudioServer;
            }
            else if (liveAudioServerComponents.Contains(NetworkDatabase.Instance.ComponentType))
            {
                // This matches the default, but the explicit branch keeps known live types, such
                // as Headphone, out of the error trace below.
                audioType = NetworkComponentType.LiveAudioServer;
            }
            else
            {
                ((TraceSource)traceSource).TraceEvent(TraceEventType.Error, 0,
                    "MyAudioServerType: Could not determine the Audio Server type - guessing LiveAudioServer.");
            }

            // The result is always one of the two audio server types.
            return audioType;
        }
        #endregion
    }
}
