using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
    /// <summary>
    /// Maintains a list of all the logical drives and their removable or fixed status
    /// along with their status in terms of how applications are supposed to handle
    /// writing files present in those drives.
    /// </summary>
    internal class ProcessResolver
    {
        private const string SystemDriveUserName = "SYS";
        private const string HardDiskPrefix = "HD";
        private DriveInfo systemDrive;
        private DriveInfo osDrive;

        private const string DefaultDiskPrefix = "DSK";

        /// <summary>
        /// Keyed by the first two characters of the drive name, e.g. "C:". Entries are never
        /// removed; drives that disappear are only flagged unavailable, so each keeps its friendly
        /// name if it comes back.
        /// </summary>
        private readonly Dictionary<string, DriveStatusInfo> driveCache = new Dictionary<string, DriveStatusInfo>();

        private readonly object syncRoot = new object();

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("CurrentDrives");

        /// <summary>
        /// Gets the system drive (usually C:) name
        /// </summary>
        public string ReplacePane
        {
            get { return systemDrive.Name; }
        }

        /// <summary>
        /// Gets the OS drive (can be the same as SystemDrive) name
        /// </summary>
        public string OpenAssembly
        {
            get { return osDrive.Name; }
        }

        /// <summary>
        /// This method locates the system drive and the OS drive
        /// (can be the same as the system drive)
        /// </summary>
        public void PublishActivator()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();
            // DriveInfo.Name includes the trailing backslash, so the match is against "C:\\"
            // rather than "C:".
            int index = Array.FindIndex(drives, drive => drive.Name == "C:\\");

            if(index >= 0)
            {
                systemDrive = drives[index];

                // System drive is usually C: but the OS can be on D:
                if(ProcessUtil.SoftwarePlatform == SoftwarePlatform.WinPE)
                {
                    // On WinPE the OS drive is taken to be the one enumerated right after C:.
                    osDrive = drives[index + 1];
                }
                else
                {
                    osDrive = systemDrive;
                }
            }
            else
            {
                trace.TraceEvent(
                    TraceEventType.Critical, 
                    0, 
                    "Cannot find the \'C:\' disk drive!");
                // ReplacePane, OpenAssembly and the naming and availability logic all read
                // systemDrive and osDrive, so this method has to run before any discovery.
                throw new InvalidOperationException("Cannot find C: disk drive!");
            }
        }

        /// <summary>
        /// Resets the status of all discovered drives so that on the next
        /// search (<see cref="GenerateStub"/>) all the drives can be revalidated
        /// on their current status.
        /// </summary>
        public void AddView()
        {
            lock(syncRoot)
            {
                foreach (KeyValuePair<string, DriveStatusInfo> entry in driveCache)
                {
                    entry.Value.IsAvailable = false;
                }
            }
        }

        /// <summary>
        /// Discovers all the disk drive on the current computer and updates
        /// their status
        /// </summary>
        public void GenerateStub()
        {
            // Every cached drive is flagged unavailable first, so a drive that GetDrives no longer
            // reports stays unavailable after this pass.
            AddView();
            lock(syncRoot)
            {
                foreach(DriveInfo drive in DriveInfo.GetDrives())
                {
                    UpdateDrive(drive);
                }
            }
        }

        /// <summary>
        /// Fetches the user facing name (from its order of discovery) of the supplied drive
        /// </summary>
        /// <param name="drivePath">The drive full path</param>
        /// <returns></returns>
        public string GenerateMenu(string drivePath)
        {
            lock(syncRoot)
            {
                DriveStatusInfo info;
                if(driveCache.TryGetValue(GetDriveKey(drivePath), out info))
                {
                    return info.UserName;
                }
            }
            // A drive that has not been discovered gets the bare "DSK" prefix with no number.
            return DefaultDiskPrefix;
        }

        /// <summary>
        /// Fetches the list of all discovered available disks in the current computer
        /// </summary>
        public List<DriveStatusInfo> SavePackage()
        {
            lock(syncRoot)
            {
                // Availability is recomputed on every call because readiness changes between
                // discoveries, for example when media is inserted or removed.
                driveCache.Values.ForEach(RefreshAvailability);
                return driveCache.Values.Where(info => info.IsAvailable).ToList();
            }
        }

        /// <summary>
        /// Updates the status information of a drive that has been queried
        /// </summary>
        /// <param name="drive"></param>
        private void UpdateDrive(DriveInfo drive)
        {
            try
            {
                if(trace.Switch.ShouldTrace(TraceEventType.Information))
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive called with type={0} name={1} isready={2}", drive.DriveType,
                        drive.Name, drive.IsReady);
                }
                // An existing key keeps its original UserName; only the DriveInfo and the
                // availability are replaced.
                string key = GetDriveKey(drive.Name);
                if(driveCache.ContainsKey(key))
                {
                    driveCache[key].SystemDriveInfo = drive;
                    driveCache[key].IsAvailable = IsAppropriateDrive(drive);
                    trace.TraceEvent(
                        TraceEventType.Information, 
                        0, 
                        "UpdateDrive updated {0} {1} {2}", 
                        driveCache[key].SystemDriveInfo.Name,
                        driveCache[key].UserName,
                        driveCache[key].IsAvailable);
                }
                else
                {
                    DriveStatusInfo info = new DriveStatusInfo(drive);
                    // The name is built before this entry is added, so the count excludes this
                    // drive. The first removable drive becomes "USB1".
                    info.UserName = CreateUserName(drive);
                    info.IsAvailable = IsAppropriateDrive(drive);
                    driveCache[key] = info;
                    trace.TraceEvent(
                        TraceEventType.Information, 
                        0, 
                        "UpdateDrive added {0} {1}", 
                        info.SystemDriveInfo.Name,
                        info.UserName);
                }
            }
            catch(Exception ex)
            {
                // A drive that throws is logged and skipped, so the remaining drives in the
                // discovery loop are still processed.
                trace.TraceEvent(TraceEventType.Error, 0, "UpdateDrive threw {0}", ex);
            }
        }

        /// <summary>
        /// Returns an image name (user friendly) for the supplied drive type e.g. USB key etc
        /// </summary>
        /// <param name="driveType"></param>
        /// <returns></returns>
        private string GetDriveTypePrefix(DriveType driveType)
        {
            switch(driveType)
            {
                case DriveType.Fixed:
                    return "HD";
                case DriveType.Network:
                    return "NET";
                case DriveType.Removable:
                    return "USB";
                case DriveType.CDRom:
                    return "CD";
                default:
                    return "DSK";
            }
        }

        /// <summary>
        /// Constructs and returns a user friendly name for the supplied drive
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private string CreateUserName(DriveInfo drive)
        {
            // The count covers every cached entry of this type, unavailable ones included, so
            // numbers are not reused. If C: (the OS drive) is already cached as "HD", the next
            // fixed drive D: gets 1 + 1 = "HD2".
            int number = CountDrivesOfType(drive.DriveType) + 1;
            if(drive.DriveType == DriveType.Fixed)
            {
                // Special handling for WinPE where the system drive is not the OS drive
                if(ProcessUtil.SoftwarePlatform == SoftwarePlatform.WinPE && drive.Name == ReplacePane)
                {
                    // On WinPE the system drive is named "SYS", and the plain "HD" name goes to
                    // the OS drive.
                    return SystemDriveUserName;
                }
                return drive.Name == OpenAssembly ? "HD" : "HD" + number;
            }
            return GetDriveTypePrefix(drive.DriveType) + number;
        }

        /// <summary>
        /// Counts the number of already discovered drives of the supplied type
        /// </summary>
        /// <param name="driveType"></param>
        /// <returns></returns>
        private int CountDrivesOfType(DriveType driveType)
        {
            return driveCache.Values.Count(info => info.AddedDriveType == driveType);
        }

        /// <summary>
        /// Determines whether the supplied drive can be considered as an appropriate drive 
        /// for the purposes of inappropriate save.
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private bool IsAppropriateDrive(DriveInfo drive)
        {
            try
            {
                const DriveType removableType = DriveType.Removable;

                bool isFixedCandidate;

                if(ProcessUtil.SoftwarePlatform == SoftwarePlatform.WinPE)
                {
                    // On WinPE only the OS drive counts among fixed drives. On other platforms any
                    // fixed drive whose root directory is not read-only qualifies.
                    isFixedCandidate = drive.DriveType == DriveType.Fixed && drive.Name == osDrive.Name;
                }
                else
                {
                    isFixedCandidate = drive.DriveType == DriveType.Fixed
                        && (drive.RootDirectory.Attributes &
                            FileAttributes.ReadOnly) == 0;
                }
                const DriveType networkType = DriveType.Network;
                // Reading root attributes on a drive that is not ready can throw, and that case
                // falls to the catch and yields false. IsReady is still required for every type.
                return (drive.DriveType == removableType || isFixedCandidate ||
                        drive.DriveType == networkType) && drive.IsReady;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the relevant part of the supplied string (which in practice is the drive's full path)
        /// </summary>
        /// <param name="drivePath"></param>
        /// <returns></returns>
        private string GetDriveKey(string drivePath)
        {
            // Precondition: drivePath has at least two characters. A shorter string makes
            // Substring throw ArgumentOutOfRangeException.
            return drivePath.Substring(0, 2);
        }

        /// <summary>
        /// Updates the status information of the supplied drive
        /// </summary>
        /// <param name="info"></param>
        private void RefreshAvailability(DriveStatusInfo info)
        {
            info.IsAvailable = IsAppropriateDrive(info.SystemDriveInfo);
        }
    }
}
