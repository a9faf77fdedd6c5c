/*
 * Reads this machine's network group settings from an XML file in the configuration directory
 * once, on first use, and serves them through a lazily created shared instance. The first getter
 * call runs EnsureLoaded, which takes a system-wide named mutex. With the mutex held, it either
 * copies the file's fields into instance state, as far as the file's InfoVersion allows, or writes
 * a commented default file with a fresh group GUID when none exists. Every getter holds the same
 * lock while loading and reading. The rank checks at the end turn the loaded MachineRank into
 * yes/no capabilities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.NetworkDatabaseLib
{
    public class NetworkGroupManager
    {
        /// <summary>
        /// Raw, unvalidated form of one MachineResolution entry as stored in the XML file;
        /// LoadNetworkGroupFromFile parses its strings into a ResolveData and drops entries that
        /// fail.
        /// </summary>
        public class ResolveInfo
        {
            public ResolveInfo()
            {
            }

            public List<string> AppliesTo { get; set; }

            public string NetworkComponentTypeName { get; set; }

            public List<string> MachineRankNames { get; set; }

            public int NetworkIndex { get; set; }

        }


        /// <summary>
        /// Validated resolution entry: the component type to look for, the ranks it applies to (at
        /// least one) and a network index from 1 to 3. The rank set is stored and returned as the
        /// same instance, so a change made through MachineRanks is seen by every holder.
        /// </summary>
        public class ResolveData
        {
            private readonly NetworkComponentType networkComponentType;

            private readonly HashSet<MachineRank> machineRanks;

            private readonly int networkIndex;


            public ResolveData(
                NetworkComponentType networkComponentType,
                HashSet<MachineRank> machineRanks,
                int networkIndex
            )
            {
                this.networkComponentType = networkComponentType;
                this.machineRanks = machineRanks;
                this.networkIndex = networkIndex;
            }

            public NetworkComponentType NetworkComponentType => networkComponentType;

            public HashSet<MachineRank> MachineRanks => machineRanks;

            public int NetworkIndex => networkIndex;
        }


        /// <summary>
        /// On-disk shape of the network group file. InfoVersion decides which other fields
        /// LoadNetworkGroupFromFile honors: 2 adds NetworkIndex and PartOfMainControlSurface, 3
        /// adds MachineRankName, and 4 adds MachineResolution.
        /// </summary>
        public class NetworkGroupInfo : FileSerializableObject<NetworkGroupInfo>
        {
            /// <summary>
            /// Equals the version CreateDefaultFile writes; at this version every field is read
            /// back.
            /// </summary>
            public const int CurrentInfoVersion = 4;

            private int infoVersion;

            private string networkGroup;

            private string password;

            private int networkIndex;

            private bool partOfMainControlSurface;

            private string machineRankName;

            private List<ResolveInfo> machineResolution;

            public NetworkGroupInfo()
            {
            }

            public int InfoVersion
            {
                get { return infoVersion; }
                set { infoVersion = value; }
            }

            public string NetworkGroup
            {
                get { return networkGroup; }
                set { networkGroup = value; }
            }

            public string Password
            {
                get { return password; }
                set { password = value; }
            }

            public int NetworkIndex
            {
                get { return networkIndex; }
                set { networkIndex = value; }
            }

            public bool PartOfMainControlSurface
            {
                get { return partOfMainControlSurface; }
                set { partOfMainControlSurface = value; }
            }

            public string MachineRankName
            {
                get { return machineRankName; }
                set { machineRankName = value; }
            }

            public List<ResolveInfo> MachineResolution
            {
                get { return machineResolution; }
                set { machineResolution = value; }
            }
        }

        /// <summary>
        /// The leading backslash is the separator when GetFullFileName appends this to
        /// ConfigFileDir.
        /// </summary>
        private const string NetworkGroupFileName = @"\NetworkGroup.xml";
        
        public const int DefaultNetworkIndex = 1;
        /// <summary>
        /// Valid indexes run from 1 to 3 inclusive; a file index outside this range falls back to
        /// DefaultNetworkIndex, and a resolution entry outside it is discarded.
        /// </summary>
        public const int MinimumNetworkIndex = 1;
        public const int MaximumNetworkIndex = 3;
        public const MachineRank DefaultMachineRank = MachineRank.StandAlone;

        /// <summary>
        /// The parameterless Lazy&lt;T&gt; builds the instance on first access, in thread-safe
        /// mode, through the public constructor.
        /// </summary>
        private static readonly Lazy<NetworkGroupManager> instance;

        /// <summary>
        /// Null until loaded, and reset to null if loading fails, which makes NetworkGroupValid
        /// return false.
        /// </summary>
        private string networkGroup;

        /// <summary>
        /// Set after the first load attempt, even one that failed without rethrowing, so the file
        /// is read at most once per instance.
        /// </summary>
        private bool hasLoaded;

        /// <summary>
        /// Stays null when no resolution entry for this component was accepted; it is created on
        /// the first accepted entry.
        /// </summary>
        private List<ResolveData> resolveData;

        /// <summary>
        /// These initial values match what CreateDefaultFile writes, so a freshly created file
        /// needs no reload, and an older-version file keeps them for the fields it lacks.
        /// </summary>
        private int networkIndex = DefaultNetworkIndex;

        private bool partOfMainControlArea = UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded;

        private MachineRank machineRank = DefaultMachineRank;

        /// <summary>
        /// Trace source for every diagnostic here, despite its name; the instance lock is guard.
        /// </summary>
        private static readonly SeverityTraceSource syncObject;

        /// <summary>
        /// Guards loading and every read of the loaded fields. EnsureLoaded takes it again inside
        /// the getters, which is allowed because C# lock is reentrant on the same thread.
        /// </summary>
        private readonly object guard = new object();

        static NetworkGroupManager()
        {
            instance = new Lazy<NetworkGroupManager>();

            syncObject = new SeverityTraceSource(nameof(NetworkGroupManager), System.Diagnostics.SourceLevels.Verbose);

            // Makes sure the configuration directory exists before any load or default-file write
            // targets it.
            SystemFilePaths.CheckCreateDataDir(SystemFilePaths.ConfigFileDir, null, null, null);
        }

        public NetworkGroupManager()
        {
        }

        public static NetworkGroupManager Instance => instance.Value;

        private string GetFullFileName()
        {
            return SystemFilePaths.ConfigFileDir + NetworkGroupFileName;
        }

        /// <summary>
        /// Named mutex that serializes loading and default-file creation among processes on the
        /// machine that use this name.
        /// </summary>
        private const string NetworkGroupLoadMutexName = "Contoso Network Group Load";

        /// <summary>
        /// Copies the file's settings into instance fields, or creates the default file if there is
        /// none. Any exception, including the mutex timeout, is logged and leaves networkGroup
        /// null. It is rethrown only when ProcessUtil.UnhandledExceptionsTerminateProcess is set.
        /// Fields assigned before the failure keep their new values.
        /// </summary>
        private void LoadNetworkGroupFromFile()
        {
            try
            {
                using (var mutex = new Mutex(false, NetworkGroupLoadMutexName))
                {
                    var mutexInitiallyLocked = false;

                    try
                    {
                        try
                        {
                            // Waits at most 5 seconds (5 * 1000 ms); a false result means another
                            // holder kept the mutex, and the thrown timeout ends the load through
                            // the outer catch.
                            mutexInitiallyLocked = mutex.WaitOne(5 * 1000, false);

                            if (!mutexInitiallyLocked)
                                throw new TimeoutException("Timeout waiting for exclusive access");
                        }
                        catch (AbandonedMutexException)
                        {
                            syncObject.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"LoadNetworkGroupFromFile: Mutex was abandoned.");
                            // An abandoned mutex is still acquired by the wait, so it is marked as
                            // held and gets released in the finally block.
                            mutexInitiallyLocked = true;
                        }

                        // Missing file: CreateDefaultFile writes one, and the field initializers
                        // already match its contents.
                        if (File.Exists(GetFullFileName()))
                        {
                            var fileName = GetFullFileName();

                            var networkGroupInfo = NetworkGroupInfo.DeserializeViaXmlSerializer(fileName);

                            // Read at every version; a version 1 file supplies only this value.
                            networkGroup = networkGroupInfo.NetworkGroup;

                            syncObject.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"LoadNetworkGroupFromFile: Loaded Network Group \"{networkGroupInfo.NetworkGroup}\" from file \"{fileName}\"");

                            // At version 0 or 1, index, surface flag, rank and resolution all keep
                            // their defaults.
                            if (networkGroupInfo.InfoVersion <= 1)
                                syncObject.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                                    "LoadNetworkGroupFromFile: Version is {0} so NetworkIndex and PartOfMainControlSurface will have default values",
                                    networkGroupInfo.InfoVersion);

                            if (networkGroupInfo.InfoVersion >= 2)
                            {
                                networkIndex = networkGroupInfo.NetworkIndex;

                                // For example, an index of 4 in the file is logged as bad and
                                // replaced with 1.
                                if (networkIndex < MinimumNetworkIndex || networkIndex > MaximumNetworkIndex)
                                {
                                    syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"LoadNetworkGroupFromFile: Bad network index ({networkIndex}) read from file. Defaulting to {DefaultNetworkIndex}");

                                    networkIndex = DefaultNetworkIndex;
                                }

                                partOfMainControlArea = networkGroupInfo.PartOfMainControlSurface;
                            }

                            if (networkGroupInfo.InfoVersion >= 3)
                            {
                                // The parse is case-sensitive, so "main" fails and the rank
                                // becomes StandAlone; a numeric string parses as its ordinal, so
                                // "1" gives Main.
                                if (Enum.TryParse<MachineRank>(networkGroupInfo.MachineRankName, out var machineRank))
                                {
                                    this.machineRank = machineRank;
                                }
                                else
                                {
                                    syncObject.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"LoadNetworkGroupFromFile: Bad MachineRankName (\"{networkGroupInfo.MachineRankName}\") in file, defaulting to {MachineRank.StandAlone}");

                                    this.machineRank = MachineRank.StandAlone;
                                }
                            }

                            // Version 4 resolution entries are kept only when they apply to this
                            // process's component type.
                            if (networkGroupInfo.InfoVersion >= 4)
                            {
                                if (networkGroupInfo.MachineResolution != null)
                                {
                                    foreach (var machineResolutionData in networkGroupInfo.MachineResolution)
                                    {
                                        // AppliesTo names that fail to parse are logged and
                                        // skipped; the rest form the set checked against this
                                        // component.
                                        var componentTypeNames = new HashSet<NetworkComponentType>();

                                        foreach (var rawName in machineResolutionData.AppliesTo)
                                            if (Enum.TryParse<NetworkComponentType>(rawName, out var networkComponentType))
                                                componentTypeNames.Add(networkComponentType);
                                            else
                                                syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"LoadNetworkGroupFromFile: " +
                                                    $"Bad name for NetworkComponetType (\"{rawName}\") in " +
                                                    $"MachineResolution data's AppliesTo.");

                                        // Entries whose AppliesTo lacks the component type from
                                        // NetworkDatabase.Instance are ignored without a trace.
                                        // The default file's entry, for example, applies only to
                                        // BroadcastFrontPanel and BroadcastSetupMenu.
                                        if (componentTypeNames.Contains(NetworkDatabase.Instance.ComponentType))
                                            if (Enum.TryParse<NetworkComponentType>(machineResolutionData.NetworkComponentTypeName, out var networkComponentType))
                                            {
                                                var machineRanks = new HashSet<MachineRank>();

                                                foreach (var carrier in machineResolutionData.MachineRankNames)
                                                    if (Enum.TryParse<MachineRank>(carrier, out var machineRank))
                                                        machineRanks.Add(machineRank);
                                                    else
                                                        syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"LoadNetworkGroupFromFile: " +
                                                            $"Bad name for MachineRankName (\"{carrier}\") in MachineResolution data's MachineRankNames.");

                                                // An entry is accepted only with at least one valid
                                                // rank and an index from 1 to 3; otherwise it is
                                                // logged and dropped, and later entries are still
                                                // processed.
                                                if (machineRanks.Count == 0)
                                                    syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"LoadNetworkGroupFromFile: No valid MachineRankNames found in MachineResolution data's MachineRankNames.");
                                                else if (machineResolutionData.NetworkIndex < MinimumNetworkIndex || machineResolutionData.NetworkIndex > MaximumNetworkIndex)
                                                    syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"LoadNetworkGroupFromFile: " +
                                                        $"Bad Network Index ({machineResolutionData.NetworkIndex}) in MahineResolution data.");
                                                else
                                                {
                                                    syncObject.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"LoadNetworkGroupFromFile: " +
                                                        $"Read resolve data from file: Component type:{networkComponentType} Ranks:{machineRanks.AsString(false, false, " ")} Network index:{machineResolutionData.NetworkIndex}");

                                                    // The list is created lazily, so GetResolveData
                                                    // returns null when nothing was accepted.
                                                    if (resolveData == null)
                                                        resolveData = new List<ResolveData>();

                                                    resolveData.Add(new ResolveData(networkComponentType, machineRanks, machineResolutionData.NetworkIndex));
                                                }
                                            }
                                            else
                                                syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"LoadNetworkGroupFromFile: " +
                                                    $"Bad NetworkComponentTypeName (\"{machineResolutionData.NetworkComponentTypeName}\") in MachineResolution data.");
                                    }
                                }
                                else
                                    syncObject.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "LoadNetworkGroupFromFile: No MachineResolution data.");
                            }
                        }
                        else
                            CreateDefaultFile();
                    }
                    finally
                    {
                        // ReleaseMutex is called only when this thread owns the mutex, because
                        // releasing an unowned one throws.
                        if (mutexInitiallyLocked)
                            mutex.ReleaseMutex();
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing the group marks the load as failed for NetworkGroupValid; hasLoaded
                // still becomes true afterwards unless the exception is rethrown.
                networkGroup = null;

                syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "LoadNetworkGroupFromFile: Failed to load Network Group from file: {0}", ex);

                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
        }

        /// <summary>
        /// Writes a version 4 default file with a new GUID as the group, so a new machine starts in
        /// a group of its own. It then edits the file to add explanatory XML comments and grants
        /// everyone modify rights. Only networkGroup is updated in memory; the other fields rely on
        /// their initializers matching what is written. If either later step fails, the error is
        /// logged, and unless UnhandledExceptionsTerminateProcess is set, the written file stays as
        /// it is.
        /// </summary>
        private void CreateDefaultFile()
        {
            networkGroup = Guid.NewGuid().ToString();

            var networkGroupInfo = new NetworkGroupInfo
            {
                InfoVersion = 4,

                NetworkGroup = networkGroup,

                Password = "PASSWORD_PLACEHOLDER",

                NetworkIndex = DefaultNetworkIndex,

                PartOfMainControlSurface = UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded,

                MachineRankName = DefaultMachineRank.ToString(),

                MachineResolution = new List<ResolveInfo>{
                    new ResolveInfo {
                        // Example entry: a broadcast front panel or setup menu of rank Member
                        // would look for meter bridge controller index 2. It is turned into an XML
                        // comment below, so it has no effect by default.
                        AppliesTo = new List<string> {
                            NetworkComponentType.BroadcastFrontPanel.ToString(),
                            NetworkComponentType.BroadcastSetupMenu.ToString()
                        },
                        NetworkComponentTypeName = NetworkComponentType.BroadcastMeterBridgeController.ToString(),
                        MachineRankNames = new List<string> { MachineRank.Member.ToString() },
                        NetworkIndex = 2,
                    }
                }
            };

            // The file is written first; the XDocument pass below reloads and edits it.
            NetworkGroupInfo.SerializeViaXmlSerializer(networkGroupInfo, GetFullFileName());

            try
            {
                var document = XDocument.Load(GetFullFileName());

                // Each comment is inserted only if an element with that property name exists,
                // because of the null-conditional calls.
                document
                    .Root
                    ?.Element("NetworkGroup")
                    ?.AddBeforeSelf(new XComment("Machines with the same NetworkGroup are considered to be part of the same console."));

                document
                    .Root
                    ?.Element("Password")
                    ?.AddBeforeSelf(new XComment("Password not currently used."));

                document
                    .Root
                    ?.Element("NetworkIndex")
                    ?.AddBeforeSelf(new XComment("Index of machine. Main FPP should have index 1, member FPPs 2,3. Meter bridges 1,2,3."));

                document
                    .Root
                    ?.Element("PartOfMainControlSurface")
                    ?.AddBeforeSelf(new XComment("Indicates if machine is part of main control surface."));

                document
                    .Root
                    ?.Element("MachineRankName")
                    ?.AddBeforeSelf(new XComment("Either 'Main', 'Member' or 'StandAlone'. In a multi FPP system the should be only one 'Main', all others 'Member'"));

                var machineResolutionElement = document.Root?.Element("MachineResolution");

                machineResolutionElement
                    ?.AddBeforeSelf(new XComment("The MachineResolution node can be used to specify how endpoints we resolve by network group are handled, overriding the default behaviour."));

                machineResolutionElement
                    ?.AddBeforeSelf(new XComment("For instance, uncommenting the example below on a broadcast FPP will cause it to look for the second meter bridge"));

                // Replaces the whole MachineResolution element with an XML comment holding its
                // markup, so later loads find no MachineResolution and log that until someone
                // uncomments it.
                machineResolutionElement
                    ?.ReplaceWith(new XComment(machineResolutionElement.ToString()));


                document.Save(GetFullFileName());

            }
            catch (Exception ex)
            {
                syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"CreateDefaultFile: Error commenting out machine resolution: {ex}");

                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }


            try
            {
                // WorldSid is the Everyone group; granting it Modify lets processes under any
                // account edit the file later.
                var sid = new SecurityIdentifier(
                    WellKnownSidType.WorldSid,
                    null
                    );

                var fileSecurity = File.GetAccessControl(GetFullFileName());

                fileSecurity.AddAccessRule(
                    new FileSystemAccessRule(
                        sid,
                        FileSystemRights.Modify,
                        AccessControlType.Allow
                    )
                );

                // The rule is only added to the in-memory security object until this call writes
                // it back to the file.
                File.SetAccessControl(GetFullFileName(), fileSecurity);
            }
            catch (Exception ex)
            {
                syncObject.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"CreateDefaultFile: Error making file writeable by all users: {ex}");

                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
        }

        /// <summary>
        /// Runs the load at most once and marks it done; it can be called while the same thread
        /// already holds guard.
        /// </summary>
        private void EnsureLoaded()
        {
            lock (guard)
            {
                if (!hasLoaded)
                {
                    LoadNetworkGroupFromFile();

                    hasLoaded = true;
                }
            }
        }

        /// <summary>
        /// Holds guard across both the load and the read, so the caller never sees a field partway
        /// through loading.
        /// </summary>
        public string GetNetworkGroup()
        {
            lock (guard)
            {
                EnsureLoaded();

                return networkGroup;
            }
        }

        public int GetNetworkIndex()
        {
            lock (guard)
            {
                EnsureLoaded();

                return networkIndex;
            }
        }

        public bool GetPartOfMainControlSurface()
        {
            lock (guard)
            {
                EnsureLoaded();

                return partOfMainControlArea;
            }
        }

        public MachineRank GetMachineRank()
        {
            lock (guard)
            {
                EnsureLoaded();

                return machineRank;
            }
        }

        /// <summary>
        /// True only for Main and Member; Backup, StandAlone and Unknown are not treated as part of
        /// a multi-FPP system.
        /// </summary>
        public bool PartOfMultiFppSystem()
        {
            var machineRank = GetMachineRank();

            return machineRank == MachineRank.Main || machineRank == MachineRank.Member;
        }

        /// <summary>
        /// Returns null when no resolution entry was accepted; otherwise a read-only wrapper over
        /// the live list, whose items expose their rank sets directly.
        /// </summary>
        public IReadOnlyList<ResolveData> GetResolveData()
        {
            lock (guard)
            {
                EnsureLoaded();

                return resolveData?.AsReadOnly();
            }
        }

        /// <summary>
        /// Main and StandAlone may shut themselves down and may request remote shutdowns or logs,
        /// while Member and Backup perform remote shutdowns and delete remote logs. Unknown gets
        /// false from all five checks.
        /// </summary>
        public bool CanPerformSelfShutdown()
        {
            var machineRank = GetMachineRank();

            return machineRank == MachineRank.Main || machineRank == MachineRank.StandAlone;
        }

        /// <summary>
        /// The complement of the self-shutdown ranks, except Unknown, which is in neither.
        /// </summary>
        public bool CanPerformRemoteShutdown()
        {
            var machineRank = GetMachineRank();

            return machineRank == MachineRank.Member || machineRank == MachineRank.Backup;
        }

        public bool CanRequestRemoteShutdown()
        {
            var machineRank = GetMachineRank();

            return machineRank == MachineRank.Main || machineRank == MachineRank.StandAlone;
        }

        public bool CanRequestRemoteLogs()
        {
            var machineRank = GetMachineRank();

            return machineRank == MachineRank.Main || machineRank == MachineRank.StandAlone;
        }

        public bool ShouldDeleteRemoteLogs()
        {
            var machineRank = GetMachineRank();

            return machineRank == MachineRank.Member || machineRank == MachineRank.Backup; 
        }

        /// <summary>
        /// False if loading failed (group is null) or the file held an empty or whitespace-only
        /// group.
        /// </summary>
        public bool NetworkGroupValid()
        {
            return !string.IsNullOrWhiteSpace(GetNetworkGroup());
        }
    }

}
