/*
 * Tracks the machine's drives in a dictionary keyed by drive letter, giving each drive a short
 * display label and an availability flag. Initialize must run first, because it picks the system
 * drive and the user drive, and CreateLabel and IsDriveAvailable read both. Refresh then walks the
 * drives the operating system reports and adds or updates entries through UpdateDrive. Entries are
 * never removed, only flagged unavailable. GetDriveLabel and GetAvailableDrives read the same
 * dictionary under syncRoot.
 */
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
    /// Keeps track of the machine's drives, the labels shown for them and
    /// whether they can currently be used.
    /// </summary>
    class DriveState
    {
        const string SystemDriveLabel = "SYS";
        const string HardDiskLabel = "HD";
        const string UnknownLabel = "DSK";

        static readonly SeverityTraceSource Tracer = new SeverityTraceSource("CurrentDrives");

        DriveInfo systemDrive;
        DriveInfo userDrive;
        /// <summary>
        /// Keyed by the first two characters of the drive name, so "D:\" becomes "D:". Entries are
        /// added in UpdateDrive and kept for the life of the object, so a label stays fixed once it
        /// has been assigned.
        /// </summary>
        readonly Dictionary<string, DriveStatusInfo> drives = new Dictionary<string, DriveStatusInfo>();
        /// <summary>
        /// Guards drives; every public method that reads or changes the dictionary takes this lock.
        /// </summary>
        readonly object syncRoot = new object();

        public string SystemDriveName
        {
            get { return systemDrive.Name; }
        }

        public string UserDriveName
        {
            get { return userDrive.Name; }
        }

        public void Initialize()
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            // Looks for the drive whose root is exactly "C:\". If it is absent, the method traces
            // a critical event and throws, leaving both drive fields unset.
            int index = Array.FindIndex(allDrives, drive => drive.Name == "C:\\");
            if (index >= 0)
            {
                systemDrive = allDrives[index];
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Embedded)
                {
                    // On embedded platforms the user drive is taken to be the entry right after C:
                    // in the order that GetDrives returns.
                    userDrive = allDrives[index + 1];
                    return;
                }
                // Elsewhere the system drive doubles as the user drive, so CreateLabel gives C:
                // the plain "HD" label.
                userDrive = systemDrive;
                return;
            }
            Tracer.TraceEvent(TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!");
            throw new InvalidOperationException("Cannot find C: disk drive!");
        }

        public void MarkAllUnavailable()
        {
            lock (syncRoot)
            {
                foreach (KeyValuePair<string, DriveStatusInfo> entry in drives)
                {
                    entry.Value.IsAvailable = false;
                }
            }
        }

        public void Refresh()
        {
            // Flagging everything first means a drive no longer reported by GetDrives keeps its
            // entry and label but ends up unavailable. Drives that are still present get their
            // flag set again in UpdateDrive.
            MarkAllUnavailable();
            lock (syncRoot)
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    UpdateDrive(drive);
                }
            }
        }

        public string GetDriveLabel(string path)
        {
            lock (syncRoot)
            {
                DriveStatusInfo info;
                // Any path is cut to its first two characters, so "E:\logs\a.txt" finds the entry
                // for "E:". Drives that have no entry fall through to "DSK".
                if (drives.TryGetValue(GetDriveKey(path), out info))
                {
                    return info.UserName;
                }
            }
            return UnknownLabel;
        }

        public List<DriveStatusInfo> GetAvailableDrives()
        {
            lock (syncRoot)
            {
                // Availability is checked again from each entry's last stored DriveInfo before
                // filtering. The result is a new list, so callers can use it outside the lock.
                drives.Values.ForEach(UpdateAvailability);
                return drives.Values.Where(info => info.IsAvailable).ToList();
            }
        }

        void UpdateDrive(DriveInfo drive)
        {
            try
            {
                // The guard keeps drive.IsReady, which queries the device, from being evaluated
                // when information tracing is off.
                if (Tracer.Switch.ShouldTrace(TraceEventType.Information))
                {
                    Tracer.TraceEvent(TraceEventType.Information, 0, "UpdateDrive called with type={0} name={1} isready={2}", drive.DriveType, drive.Name, drive.IsReady);
                }
                string key = GetDriveKey(drive.Name);
                // A known drive keeps its existing label; only its DriveInfo and availability are
                // refreshed.
                if (drives.ContainsKey(key))
                {
                    drives[key].SystemDriveInfo = drive;
                    drives[key].IsAvailable = IsDriveAvailable(drive);
                    Tracer.TraceEvent(TraceEventType.Information, 0, "UpdateDrive updated {0} {1} {2}", drives[key].SystemDriveInfo.Name, drives[key].UserName, drives[key].IsAvailable);
                }
                else
                {
                    DriveStatusInfo info = new DriveStatusInfo(drive);
                    // The label is created before the entry is stored, so CountDrivesOfType does
                    // not count this drive itself.
                    info.UserName = CreateLabel(drive);
                    info.IsAvailable = IsDriveAvailable(drive);
                    drives[key] = info;
                    Tracer.TraceEvent(TraceEventType.Information, 0, "UpdateDrive added {0} {1}", info.SystemDriveInfo.Name, info.UserName);
                }
            }
            catch (Exception ex)
            {
                // Errors from one drive are traced and swallowed, so Refresh carries on with the
                // remaining drives.
                Tracer.TraceEvent(TraceEventType.Error, 0, "UpdateDrive threw {0}", ex);
            }
        }

        string GetTypePrefix(DriveType driveType)
        {
            switch (driveType)
            {
                case DriveType.Fixed:
                    return HardDiskLabel;
                case DriveType.Network:
                    return "NET";
                case DriveType.Removable:
                    return "USB";
                case DriveType.CDRom:
                    return "CD";
                default:
                    return UnknownLabel;
            }
        }

        string CreateLabel(DriveInfo drive)
        {
            // The number follows the count of entries already added with the same AddedDriveType.
            // With "USB1" and "USB2" present, a third removable drive becomes "USB3".
            int number = CountDrivesOfType(drive.DriveType) + 1;
            if (drive.DriveType == DriveType.Fixed)
            {
                // The system-drive check comes first, so on embedded platforms C: becomes "SYS".
                // The user drive gets plain "HD", and any other fixed drive gets "HD" plus its
                // number. For example, after SYS and HD, the next fixed drive gets "HD3".
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Embedded && drive.Name == SystemDriveName)
                {
                    return SystemDriveLabel;
                }
                if (drive.Name != UserDriveName)
                {
                    return HardDiskLabel + number;
                }
                return HardDiskLabel;
            }
            return GetTypePrefix(drive.DriveType) + number;
        }

        int CountDrivesOfType(DriveType driveType)
        {
            return drives.Values.Count(info => info.AddedDriveType == driveType);
        }

        bool IsDriveAvailable(DriveInfo drive)
        {
            try
            {
                bool isRemovable = drive.DriveType == DriveType.Removable;
                bool isUsableFixed;
                // Embedded platforms accept only the user drive among fixed drives. Elsewhere a
                // fixed drive counts if its root directory is not read-only.
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Embedded)
                {
                    isUsableFixed = drive.DriveType == DriveType.Fixed && drive.Name == userDrive.Name;
                }
                else
                {
                    isUsableFixed = drive.DriveType == DriveType.Fixed && (drive.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0;
                }
                bool isNetwork = drive.DriveType == DriveType.Network;
                // Removable, network and qualifying fixed drives must also report IsReady. CD-ROM
                // drives and other types are never available.
                return (isRemovable || isUsableFixed || isNetwork) && drive.IsReady;
            }
            catch (Exception)
            {
                // Any exception, such as one from reading the root attributes of a drive that is
                // not ready, is treated as unavailable.
                return false;
            }
        }

        string GetDriveKey(string name)
        {
            return name.Substring(0, 2);
        }

        void UpdateAvailability(DriveStatusInfo info)
        {
            info.IsAvailable = IsDriveAvailable(info.SystemDriveInfo);
        }
    }
}
