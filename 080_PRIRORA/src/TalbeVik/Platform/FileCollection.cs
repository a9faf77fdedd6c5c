/*
 * Keeps track of the machine's disk drives, giving each a short display name and an availability
 * flag. PublishOutline must run first: it finds C:\ and picks the data drive, and the naming and
 * usability checks compare drives against both. QuoteLine marks every known entry unavailable,
 * then enumerates the current drives and adds or updates entries keyed by letter and colon.
 * Entries are never removed, so a drive that disappears stays listed but unavailable. ReplaceGroup
 * re-checks each entry and returns the available ones, EnableAspect maps a path's drive letter to
 * its display name, and one lock object guards the dictionary.
 */
namespace TalbeVik.Platform
{
    using PRIRORA.Severity;
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.TalbeVik;
    using PRIRORA.TalbeVik.Platform.FileSystem;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Obtains information about the disk drives installed on the Windows
    /// </summary>
    internal class FileCollection
    {
        /// <summary>
        /// Display name used only for the system drive on the Sapphire platform.
        /// </summary>
        private const string SystemDriveName = @"SYS"; // Windows C: drive
        private const string HardDiskPrefix = @"HD";
        /// <summary>
        /// Used for drive types without their own prefix, and by EnableAspect when the letter is
        /// not known.
        /// </summary>
        private const string DefaultDrivePrefix = @"DSK";

        private DriveInfo systemDrive;
        private DriveInfo dataDrive;

        /// <summary>
        /// Keyed by FormatDriveName output, for example "E:" for "E:\". Guarded by
        /// syncObjectCollection.
        /// </summary>
        private readonly Dictionary<string, DriveStatusInfo> drives = new Dictionary<string, DriveStatusInfo>();

        private readonly object syncObjectCollection = new object();
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("CurrentDrives");

        #region Public methods

        public FileCollection()
        {
        }

        /// <summary>
        /// Reads systemDrive, so it needs PublishOutline to have run first.
        /// </summary>
        public string EditEditor
        {
            get
            {
                return systemDrive.Name;
            }
        }

        /// <summary>
        /// Reads dataDrive. Off Sapphire this is the same drive as EditEditor.
        /// </summary>
        public string FreePartition
        {
            get
            {
                return dataDrive.Name;
            }
        }

        public void PublishOutline()
        {
            // This local array hides the drives field inside this method.
            var drives = DriveInfo.GetDrives();
            
            // On Windows os, the C:\ disk drive always exists
            var index = Array.FindIndex(drives, drive => drive.Name == "C:\\");

            if (index >= 0)
            {
                this.systemDrive = drives[index];

                // On Sapphire, the data drive is the one following the C: drive.
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Sapphire)
                {
                    // Relies on DriveInfo.GetDrives order, taking whatever entry comes right after
                    // C:\.
                    this.dataDrive = drives[index + 1];
                }
                else
                {
                    this.dataDrive = this.systemDrive;
                }
            }
            else
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!");
                throw new InvalidOperationException("Cannot find C: disk drive!");
            }
        }

        /// <summary>
        /// Clears the flags only. Names and DriveInfo objects stay, so a drive that comes back
        /// keeps its earlier name.
        /// </summary>
        public void CopyTemplate()
        {
            lock (this.syncObjectCollection)
            {
                foreach (var diskDrive in this.drives)
                {
                    diskDrive.Value.IsAvailable = false;
                }
            }
        }

        public void QuoteLine()
        {
            // Clears the flags before enumerating, so known drives missing from GetDrives stay
            // unavailable and present ones get a fresh flag from UpdateDrive.
            this.CopyTemplate();
            lock (this.syncObjectCollection)
            {
                // Get all drives on the machine.
                foreach (var drive in DriveInfo.GetDrives())
                {
                    this.UpdateDrive(drive);
                }
            }
        }

        public string EnableAspect(string driveName)
        {
            lock (this.syncObjectCollection)
            {
                DriveStatusInfo driveInfo;
                // Only the first two characters of driveName are compared, so "E:\data" matches
                // the entry for "E:\".
                if (this.drives.TryGetValue(this.FormatDriveName(driveName), out driveInfo))
                {
                    return driveInfo.UserName;
                }
            }

            return DefaultDrivePrefix;
        }

        public List<DriveStatusInfo> ReplaceGroup()
        {
            lock (this.syncObjectCollection)
            {
                // Availability is recomputed from each stored DriveInfo before filtering, so the
                // result reflects the moment of this call rather than the last QuoteLine.
                this.drives.Values.ForEach(this.RefreshAvailability);

                return this.drives.Values.Where(driveStatus => driveStatus.IsAvailable).ToList();
            }
        }

        #endregion

        #region Private methods

        private void UpdateDrive(DriveInfo drive)
        {
            try
            {
                if (traceSource.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Information))
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "UpdateDrive called with type={0} name={1} isready={2}", drive.DriveType, drive.Name, drive.IsReady);
                }

                var driveNameFormated = this.FormatDriveName(drive.Name);

                if (this.drives.ContainsKey(driveNameFormated))
                {
                    // An existing entry gets the new DriveInfo and a new flag but keeps the name
                    // it was first given.
                    this.drives[driveNameFormated].SystemDriveInfo = drive;

                    // If the expanded name of the drive is not null and not empty, the drive exists; otherwise it has been removed.
                    this.drives[driveNameFormated].IsAvailable = this.IsDriveUsable(drive);

                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "UpdateDrive updated {0} {1} {2}", this.drives[driveNameFormated].SystemDriveInfo.Name, this.drives[driveNameFormated].UserName, this.drives[driveNameFormated].IsAvailable);
                }
                else
                {
                    // New drive will be added.
                    var d = new DriveStatusInfo(drive)
                    {
                        UserName = this.GetDriveUserName(drive),
                        // If the expanded name of the drive is not null and not empty, the drive exists; otherwise it has just been connected.
                        IsAvailable = this.IsDriveUsable(drive)
                    };

                    this.drives[driveNameFormated] = d;

                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "UpdateDrive added {0} {1}", d.SystemDriveInfo.Name, d.UserName);
                }
            }
            catch (Exception ex)
            {
                // Catching here lets one failing drive be skipped without stopping the loop in
                // QuoteLine.
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "UpdateDrive threw {0}", ex);
            }
        }

        private string GetDrivePrefix(DriveType driveType)
        {
            switch (driveType)
            {
                case DriveType.Fixed:
                    return HardDiskPrefix;
                case DriveType.Network:
                    return "NET";
                case DriveType.Removable:
                    return "USB";
                case DriveType.CDRom:
                    return "CD";
                default:
                    return DefaultDrivePrefix;
            }
        }

        private string GetDriveUserName(DriveInfo drive)
        {
            // Counts entries whose AddedDriveType equals this type, including ones named SYS or
            // HD. Since entries are never removed, numbers keep rising: with two removable entries
            // already known, the next one becomes "USB3".
            var c = CountDrivesOfType(drive.DriveType) + 1;

            if (drive.DriveType == DriveType.Fixed)
            {
                // The fixed-drive checks run in order: the Sapphire system drive is "SYS", the
                // data drive is plain "HD", and any other fixed drive is "HD" plus the count.
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Sapphire && drive.Name == this.EditEditor)
                {
                    return SystemDriveName;
                }

                if (drive.Name == this.FreePartition)
                {
                    return HardDiskPrefix; // Do not rename HD.
                }

                return HardDiskPrefix + c;
            }
            return GetDrivePrefix(drive.DriveType) + c;
        }

        private int CountDrivesOfType(DriveType driveType)
        {
            return this.drives.Values.Count(driveStatus => driveStatus.AddedDriveType == driveType);
        }

        private bool IsDriveUsable(DriveInfo drive)
        {
            try
            {
                // A drive is a candidate if it is removable, a network drive, or a fixed drive
                // passing the platform test. On Sapphire only the data drive qualifies; elsewhere
                // a fixed drive qualifies when its root directory is not read-only.
                var isReady = drive.DriveType == DriveType.Removable;

                var isReady2 = false;

                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Sapphire)
                {
                    isReady2 = drive.DriveType == DriveType.Fixed && drive.Name == this.dataDrive.Name;
                }
                else
                {
                    isReady2 = drive.DriveType == DriveType.Fixed && (drive.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0;
                }
                    
                var isReady3 = drive.DriveType == DriveType.Network; // Networks mapped to a drive letter are considered as additional usable drives

                // && binds looser than |, so this is (isReady | isReady2 | isReady3) &&
                // drive.IsReady: a candidate still has to report ready.
                return isReady | isReady2 | isReady3 && drive.IsReady;
            }
            catch (Exception)
            {
                // Exceptions, for example from reading RootDirectory attributes, count as
                // unusable.
                return false;
            }
        }

        private string FormatDriveName(string driveName)
        {
            // Throws if driveName is shorter than two characters.
            return driveName.Substring(0, 2);
        }

        private void RefreshAvailability(DriveStatusInfo driveStatus)
        {
            driveStatus.IsAvailable = this.IsDriveUsable(driveStatus.SystemDriveInfo);
        }

        #endregion
    }
}
