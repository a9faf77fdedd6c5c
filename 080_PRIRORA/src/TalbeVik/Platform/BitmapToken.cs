using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalbeVik.Platform
{
    /// <summary>
    /// Represents the current drives on a windows system.
    /// </summary>
    internal class BitmapToken
    {
        // Trace source for debugging.
        private static readonly PRIRORA.Severity.SeverityTraceSource tracer = new PRIRORA.Severity.SeverityTraceSource("CurrentDrives");

        // The primary drive (C: on windows).
        private DriveInfo primaryDrive;

        // The system drive (C: on windows, the drive after it on the cloud platform).
        private DriveInfo systemDrive;

        private const string systemDriveName = "SYS";
        private const string fixedDriveName = "HD";
        private const string unknownDriveName = "DSK";

        // The drives that are supported on a running system.
        private readonly Dictionary<string, DriveStatusInfo> currentDrives = new Dictionary<string, DriveStatusInfo>();

        // Lock to serialize access to the currentDrives dictionary.
        private readonly object currentDrivesLock = new object();

        /// <summary>
        /// Null until FindSystemDrive has run, so reading this earlier throws.
        /// </summary>
        public string ExecutionDrivePath => primaryDrive.Name;

        public string SystemDrivePath => systemDrive.Name;

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public BitmapToken()
        {
        }

        /// <summary>
        /// Find the primary (system) drive.
        /// </summary>
        public void FindSystemDrive()
        {
            var drives = DriveInfo.GetDrives();

            // GetDrives reports roots with a trailing separator, so the match is on "C:\\" and not
            // on "C:".
            var primaryDriveIndex = Array.FindIndex(drives, candidateDrive => candidateDrive.Name == "C:\\");

            if (primaryDriveIndex >= 0)
            {
                primaryDrive = drives[primaryDriveIndex];

                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.CloudApplication)
                {
                    // On the cloud platform the system drive is taken to be the entry listed right
                    // after C: in the order GetDrives returns.
                    systemDrive = drives[primaryDriveIndex + 1];
                }
                else
                {
                    systemDrive = primaryDrive;
                }
            }
            else
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!");
                // ExecutionDrivePath and SystemDrivePath read the fields set here, so they can
                // only be used after this method has succeeded.
                throw new InvalidOperationException("Cannot find C: disk drive!");
            }
        }

        /// <summary>
        /// Mark all current drives as unavailable.
        /// </summary>
        public void MakeCurrentDrivesUnavailable()
        {
            lock (currentDrivesLock)
            {
                foreach (var entry in currentDrives)
                {
                    entry.Value.IsAvailable = false;
                }
            }
        }

        /// <summary>
        /// Update the current set of drives.
        /// </summary>
        public void RefreshCurrentDrives()
        {
            // Entries are never removed. A drive missing from GetDrives keeps its entry and
            // display name but stays marked unavailable, and it gets the same name back when it
            // returns.
            MakeCurrentDrivesUnavailable();

            lock (currentDrivesLock)
            {
                foreach (var drive in DriveInfo.GetDrives())
                {
                    UpdateCurrentDriveInfo(drive);
                }
            }
        }

        /// <summary>
        /// Get the name associated with a drive.
        /// </summary>
        /// <param name="name">Technical drive name, e.g "C:".</param>
        /// <returns>User name, e.g. HD1.</returns>
        public string GetUserName(string name)
        {
            lock (currentDrivesLock)
            {
                // Keys are the first two characters, so both "C:" and "C:\\" find the same entry.
                // A name shorter than two characters makes Substring throw here.
                if (currentDrives.TryGetValue(TechnicalNameAccessKey(name), out DriveStatusInfo drive))
                {
                    return drive.UserName;
                }
            }

            // Drives never seen by RefreshCurrentDrives get the generic name rather than null.
            return unknownDriveName;
        }

        /// <summary>
        /// Find all currently available drives.
        /// </summary>
        /// <returns>List of drives that are currently live.</returns>
        public List<DriveStatusInfo> CurrentlyAvailableDrives()
        {
            lock (currentDrivesLock)
            {
                // Availability is checked again at read time, because a drive can be unmapped or
                // stop being ready between refreshes.
                currentDrives.Values.ForEach(RefreshAvailable);
                return currentDrives.Values.Where(d => d.IsAvailable).ToList();
            }
        }

        /// <summary>
        /// Update the entry for a drive in the current drives.
        /// </summary>
        /// <param name="driveInfo">Info from the system on the disk drive.</param>
        private void UpdateCurrentDriveInfo(DriveInfo driveInfo)
        {
            try
            {
                if (tracer.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Information))
                {
                    tracer.TraceInformation("UpdateDrive called with type={0} name={1} isready={2}", driveInfo.DriveType, driveInfo.Name, driveInfo.IsReady);
                }

                var techName = TechnicalNameAccessKey(driveInfo.Name);
                // A known drive keeps its display name; only the system info and availability are
                // replaced.
                if (currentDrives.ContainsKey(techName))
                {
                    currentDrives[techName].SystemDriveInfo = driveInfo;
                    currentDrives[techName].IsAvailable = DriveIsAvailable(driveInfo);
                    tracer.TraceInformation("UpdateDrive updated {0} {1} {2}", currentDrives[techName].SystemDriveInfo.Name, currentDrives[techName].UserName, currentDrives[techName].IsAvailable);
                }
                else
                {
                    var driveStatusInfo = new DriveStatusInfo(driveInfo);
                    // The name is worked out before the entry is inserted, so the count of
                    // same-type drives does not include this drive.
                    driveStatusInfo.UserName = GetNewDriveDisplayName(driveInfo);
                    driveStatusInfo.IsAvailable = DriveIsAvailable(driveInfo);
                    currentDrives[techName] = driveStatusInfo;
                    tracer.TraceInformation("UpdateDrive added {0} {1}", driveStatusInfo.SystemDriveInfo.Name, driveStatusInfo.UserName);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed for each drive, so one drive that cannot be queried
                // does not stop the refresh of the others.
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "UpdateDrive threw {0}", ex);
            }
        }

        /// <summary>
        /// Translate a drive type to a display name.
        /// </summary>
        /// <param name="driveType">Drive type.</param>
        /// <returns>The display name.</returns>
        private string NameFromDriveType(DriveType driveType)
        {
            switch (driveType)
            {
                case DriveType.Fixed:
                    return fixedDriveName;
                case DriveType.Network:
                    return "NET";
                case DriveType.Removable:
                    return "USB";
                case DriveType.CDRom:
                    return "CD";
                default:
                    return unknownDriveName;
            }
        }

        /// <summary>
        /// Get the display name for a new drive.
        /// The system drive is called HD, on the cloud platform
        /// the execution drive is called SYS, any other
        /// fixed disks are numbered upwards.
        /// Other drive types are numbered too.
        /// </summary>
        /// <param name="driveInfo">Info on the new drive.</param>
        /// <returns>A display name.</returns>
        private string GetNewDriveDisplayName(DriveInfo driveInfo)
        {
            // The count includes unavailable entries of the same type, because entries are never
            // removed. For example, with two USB entries already known, a new removable drive
            // becomes USB3.
            var numberOfDrivesOfType = NumberOfDrivesOfType(driveInfo.DriveType);
            var deviceIndex = numberOfDrivesOfType + 1;

            if (driveInfo.DriveType == DriveType.Fixed)
            {
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.CloudApplication && driveInfo.Name == ExecutionDrivePath)
                {
                    return systemDriveName;
                }
                else if (driveInfo.Name == this.SystemDrivePath)
                {
                    // The system drive is the only fixed drive that does not get an index
                    return fixedDriveName;
                }
                else
                {
                    // The system drive's entry is counted too, so if it was recorded first, the
                    // next fixed drive gets HD2, not HD1.
                    return fixedDriveName + deviceIndex;
                }
            }
            else
            {
                return NameFromDriveType(driveInfo.DriveType) + deviceIndex;
            }
        }

        /// <summary>
        /// Find how many drives there are of a given drive type.
        /// </summary>
        /// <param name="driveType">Drive type to check.</param>
        /// <returns>The number of known drives of that type.</returns>
        private int NumberOfDrivesOfType(DriveType driveType)
        {
            var filter = new DriveTypeFilter() { driveType = driveType };
            // This matches on the type recorded when each entry was added, not on the drive's
            // current type.
            return currentDrives.Values.Count(filter.TypeIs);
        }

        /// <summary>
        /// Holds the wanted type for the predicate passed to Count.
        /// </summary>
        private class DriveTypeFilter
        {
            public DriveType driveType;

            public bool TypeIs(DriveStatusInfo drive)
            {
                return drive.AddedDriveType == this.driveType;
            }
        }

        /// <summary>
        /// Identify whether a disk drive should be shown.
        /// Removable devices, networked disks and writable fixed disks
        /// (on the cloud platform only the system drive) are shown when ready.
        /// </summary>
        /// <param name="driveInfo">Details about a disk drive.</param>
        /// <returns>True if the drive gets to be visible.</returns>
        private bool DriveIsAvailable(DriveInfo driveInfo)
        {
            try
            {
                bool removableDevice = driveInfo.DriveType == DriveType.Removable;

                bool systemDriveOnDevPc;
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.CloudApplication)
                {
                    // On the cloud platform only the system drive counts among fixed drives, even
                    // if other fixed drives are writable.
                    systemDriveOnDevPc = driveInfo.DriveType == DriveType.Fixed && driveInfo.Name == systemDrive.Name;
                }
                else
                {
                    // Off the cloud platform, any fixed drive whose root is not marked read-only
                    // is shown.
                    systemDriveOnDevPc = driveInfo.DriveType == DriveType.Fixed && (driveInfo.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0;
                }

                bool networkService = driveInfo.DriveType == DriveType.Network;

                // Reading the root attributes of a drive that is not ready can throw; that ends up
                // in the catch below as not available.
                return (removableDevice ||
                        systemDriveOnDevPc ||
                        networkService)
                       && driveInfo.IsReady;
            }
            catch (Exception)
            {
                // If the drive is not accessible then it isn't available
                return false;
            }
        }

        /// <summary>
        /// Use drive root name as access key.
        /// </summary>
        /// <param name="name">Full win32 drive path.</param>
        /// <returns>Access key.</returns>
        private string TechnicalNameAccessKey(string name)
        {
            // The key is the drive letter and colon, e.g. "D:\\" gives "D:".
            return name.Substring(0, 2);
        }

        /// <summary>
        /// Update a <see cref="DriveStatusInfo"/> and IsAvailable.
        /// This functions exists to allow for lazy re-evaluation of drive state,
        /// which is important when a disk drive gets unmapped due to security change.
        /// </summary>
        /// <param name="drive">Details about a drive.</param>
        private void RefreshAvailable(DriveStatusInfo drive)
        {
            // The stored DriveInfo is queried live, so this picks up changes made since it was
            // recorded.
            drive.IsAvailable = DriveIsAvailable(drive.SystemDriveInfo);
        }
    }
}
