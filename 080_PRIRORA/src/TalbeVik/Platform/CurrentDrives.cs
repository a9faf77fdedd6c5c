/*
 * Keeps a registry of the machine's drives keyed by drive letter and colon, each with a generated
 * user-facing name and an availability flag. DiskManager calls InitializePrimaryRoots and then
 * UpdateAllDrives, and calls UpdateAllDrives again on each volume-change event; name and
 * availability lookups read the same dictionary under _lock. Entries are never removed, so a
 * vanished drive is only marked unavailable and keeps its name if it returns. Naming and
 * availability read the primary roots, so InitializePrimaryRoots must run before any update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
	internal class CurrentDrives
	{
		private const string SystemName = "SYS";
		private const string HardDiskName = "HD";
		private const string DefaultName = "DSK";

		// The simple 'C:\' version of the primary root directory.
		private DriveInfo _BasicPrimaryRoot;

		// The version of the primary root directory - on Windows it will be the same as _BasicPrimaryRoot.
		private DriveInfo _PrimaryRoot;


		private readonly Dictionary<string, DriveStatusInfo> _drives = new Dictionary<string, DriveStatusInfo>();
		private readonly object _lock = new object();
        private static readonly PRIRORA.Severity.SeverityTraceSource Log = new PRIRORA.Severity.SeverityTraceSource("CurrentDrives");

        public string BasicPrimaryRootName
		{
			get
			{
                return _BasicPrimaryRoot.Name;
			}
		}

		public string PrimaryRootName
		{
			get
			{
				return _PrimaryRoot.Name;
			}
		}

		/// <summary>
		/// Requires a drive named exactly "C:\" in DriveInfo.GetDrives(), otherwise it logs and
		/// throws InvalidOperationException. On MacOsx the primary root is the next drive in that
		/// array after C:; elsewhere both roots are C:.
		/// </summary>
		public void InitializePrimaryRoots()
		{
			DriveInfo[] drives = DriveInfo.GetDrives();
			int index = Array.FindIndex( drives, x => x.Name == "C:\\" );
			if ( index >= 0 )
			{
				_BasicPrimaryRoot = drives[index];
				if ( PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOsx )
				{
					_PrimaryRoot = drives[index + 1];
				}
				else
				{
					_PrimaryRoot = _BasicPrimaryRoot;
				}
			}
			else
			{
                Log.TraceEvent( TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!" );
				throw new InvalidOperationException( "Cannot find C: disk drive!" );
			}
		}

		public void MarkAllUnavailable()
		{
			lock ( _lock )
			{
				foreach ( KeyValuePair<string, DriveStatusInfo> kvp in _drives )
				{
					kvp.Value.IsAvailable = false;
				}
			}
		}

		/// <summary>
		/// Every entry is first marked unavailable, so drives missing from the new
		/// DriveInfo.GetDrives() list stay unavailable. Drives that are listed are then
		/// re-evaluated by UpdateDrive under the lock.
		/// </summary>
		public void UpdateAllDrives()
		{
			MarkAllUnavailable();

			lock ( _lock )
			{
				foreach ( DriveInfo drive in DriveInfo.GetDrives() )
				{
					UpdateDrive(drive);
				}
			}
		}

		/// <summary>
		/// Matches on the first two characters, so "E:\" and "E:\docs" both find the E: entry.
		/// Unknown drives get "DSK". driveName needs at least two characters, or Substring throws.
		/// </summary>
		public string GetUserName(string driveName)
		{
			lock ( _lock )
			{
				DriveStatusInfo di = null;

				if ( _drives.TryGetValue( GetDriveKey(driveName), out di ) )
				{
					return di.UserName;
				}
			}

			return DefaultName;
		}

		/// <summary>
		/// Recomputes availability for every stored entry on each call before filtering. The list
		/// is new, but it holds the stored DriveStatusInfo objects themselves.
		/// </summary>
		public List<DriveStatusInfo> GetAvailableDrives()
		{
			lock ( _lock )
			{
				// Because of Windows does not receive notifications of connecting a network drive,
				// we want to always query for this to determine if the network drive is available.
				_drives.Values.ForEach( RefreshAvailability );
				return _drives.Values.Where(x => x.IsAvailable).ToList();
			}
		}

		private void UpdateDrive( DriveInfo drive )
		{
			try
			{
                if ( Log.Switch.ShouldTrace( TraceEventType.Information ) )
                {
                    Log.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "UpdateDrive called with type={0} name={1} isready={2}",
                        drive.DriveType,
                        drive.Name,
                        drive.IsReady
                        );
                }

                string id = GetDriveKey(drive.Name);

                // An existing entry keeps its UserName and AddedDriveType and only refreshes its
                // DriveInfo and availability, so names stay stable across re-scans.
                if ( _drives.ContainsKey( id ) )
				{
					_drives[id].SystemDriveInfo = drive;
					_drives[id].IsAvailable = IsDriveUsable(drive);

                    Log.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "UpdateDrive updated {0} {1} {2}",
                        _drives[id].SystemDriveInfo.Name,
                        _drives[id].UserName,
                        _drives[id].IsAvailable
                        );
                }
				else
				{
					var stuff = new DriveStatusInfo(drive)
					{
						UserName = MakeUserName(drive),
						IsAvailable = IsDriveUsable(drive)
					};

					_drives[id] = stuff;

                    Log.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "UpdateDrive added {0} {1}",
                        stuff.SystemDriveInfo.Name,
                        stuff.UserName
                        );
				}
			}
			catch ( Exception e )
			{
                Log.TraceEvent(TraceEventType.Error, 0, "UpdateDrive threw {0}", e);
			}
		}

		private string GetTypePrefix( DriveType driveType )
		{
			switch ( driveType )
			{
				case DriveType.Fixed:

					return HardDiskName;
				case DriveType.Network:

					return "NET";
				case DriveType.Removable:

					return "USB";
				case DriveType.CDRom:

					return "CD";
				default:

					return DefaultName;
			}
		}

		/// <summary>
		/// Counts the drives of the same type already registered before this one is added. With C:
		/// as primary and one other fixed drive stored, a new fixed drive becomes "HD3", and a
		/// first removable drive becomes "USB1". The primary root is plain "HD"; on MacOsx the
		/// basic C: root is "SYS".
		/// </summary>
		private string MakeUserName( DriveInfo drive )
		{
			// Note: This will allow add collisions if one of the drive types is not fixed, network or removable.
			// Hopefully this will not happen.
			int howMuchOfType = CountDrivesOfType( drive.DriveType ) + 1;

			if ( drive.DriveType == DriveType.Fixed )
			{
				if ( PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOsx && drive.Name == BasicPrimaryRootName )
				{
					return SystemName;
				}

				if ( drive.Name == PrimaryRootName )
				{
					return HardDiskName;
				}

				return HardDiskName + howMuchOfType;
			}

			return GetTypePrefix( drive.DriveType) + howMuchOfType;
		}

		/// <summary>
		/// Reads _drives without taking _lock; it is reached only through UpdateDrive inside
		/// UpdateAllDrives' lock.
		/// </summary>
		private int CountDrivesOfType( DriveType driveType )
		{
			return _drives.Values.Count( x => x.AddedDriveType == driveType );
		}

		/// <summary>
		/// Usable means ready and either removable, network or fixed. On MacOsx a fixed drive must
		/// be the primary root; elsewhere its root directory must lack the ReadOnly attribute. Any
		/// exception yields false.
		/// </summary>
		private bool IsDriveUsable( DriveInfo drive )
		{
			try
			{
				bool isGoodRemovable = drive.DriveType == DriveType.Removable;
				bool isGoodFixedDrive;
				if ( PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOsx )
				{
					isGoodFixedDrive = drive.DriveType == DriveType.Fixed && drive.Name == _PrimaryRoot.Name;
				}
				else
				{
					isGoodFixedDrive = drive.DriveType == DriveType.Fixed &&
										( drive.RootDirectory.Attributes & FileAttributes.ReadOnly ) == 0;
				}
				bool isGoodNetworkDrive = drive.DriveType == DriveType.Network;

				return (
                        isGoodRemovable |
						isGoodFixedDrive |
                        isGoodNetworkDrive
                      ) && drive.IsReady;
			}
			catch ( Exception )
			{
			    return false;
			}
		}

		/// <summary>
		/// Example: "D:\" gives "D:". This key joins DriveInfo names with the paths passed to
		/// GetUserName.
		/// </summary>
		private string GetDriveKey(string driveName)
		{
			return driveName.Substring(0, 2);
		}

		private void RefreshAvailability(DriveStatusInfo info)
		{
			info.IsAvailable = IsDriveUsable(info.SystemDriveInfo);
		}
	}
}
