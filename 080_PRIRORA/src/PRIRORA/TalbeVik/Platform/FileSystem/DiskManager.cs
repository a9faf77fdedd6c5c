using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using TalbeVik.Platform;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
	/// <summary>
	/// The DiskManager uses WMI and a timer to detect when drives are inserted or removed and
	/// when the number of free bytes on a drive changes. The manager maintains a list of drives
	/// and their availability. When the free space of a drive has changed, an event is fired to
	/// notify that the drive space has changed.
	/// </summary>
	public class DiskManager : IDisposable
	{
#pragma warning disable 1591
		/////////////////////////////////////////////////////////
		///  ATTRIBUTES	///

		private readonly CurrentDrives _Manager = new CurrentDrives();

		/// <summary>
		/// 1 MiB = 2^20 bytes; OneGigabyte is 2^30.
		/// </summary>
		public const long OneMegabyte = 0x100000L;
		public const long OneGigabyte = 0x40000000L;

		/// <summary>
		/// 0x80000000 is 2 GiB (2,147,483,648 bytes), taken off both reported free space and total
		/// size of the primary roots.
		/// </summary>
		private const long SystemPartitionSize = 0x80000000; // This is how we work out our disk size is off by - typically 2GB for some reason.

		private readonly PRIRORA.UtilsLib.Platform.WmiWatcher _diskWatcher;

		private DiskChangeHandler _diskAddHandler;
		private DiskChangeHandler _diskRemHandler;

		/// <summary>
		/// Free space per drive name from the previous check; only compared against, never
		/// reported.
		/// </summary>
		private readonly Dictionary<string, long> _lastFreeSpace = new Dictionary<string, long>();

		private const int CheckInterval = 5000; // How often we check the drives for changed space.

		/// <summary>
		/// A change must exceed 1 MiB to fire the event, so ordinary small writes are ignored.
		/// </summary>
		private const int MinimumFreeSpaceForDecreaseBytes = 0x100000;

		private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("DiskManager", SourceLevels.Information);

		private readonly object _updateLock = new object();

		private readonly Timer _updateTimer;

		private bool _timerDisposed;

		public System.EventHandler<DriveSpaceInfoValueEventArgs> DriveSpaceChanged;

        /// <summary>
        /// Not synchronised: two timer callbacks can both see false; _updateLock still keeps the
        /// actual update serial.
        /// </summary>
        private bool _checkerIsBusy;

		#region IDisposable members

		/// <summary>
		/// Runs once; later calls return at once because of the flag.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
            if (_timerDisposed)
            {
                return;
            }

			if ( disposing && null != _diskWatcher)
			{
				_diskWatcher.Dispose();
			}

			if ( disposing && null != _updateTimer )
			{
				_updateTimer.Dispose();
			}

            _timerDisposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/////////////////////////////////////////////////////////
		///  CONSTRUCTORS	///

		/// <summary>
		/// Constructor
		/// </summary>
		public DiskManager()
		{

			// Register for the end of the world.
			PRIRORA.UtilsLib.LifetimeManagement.OnShutDown += OnShutDown;

			// Initialize our Primary Root Directories.
			_Manager.InitializePrimaryRoots();

			// Drives must be known before the watcher starts, or an early event would compare
			// against an empty list.
			_Manager.UpdateAllDrives();

			// Create our Disk Watcher
			string queryString = "SELECT * FROM Win32_VolumeChangeEvent";

			// Win32_VolumeChangeEvent reports EventType 2 for arrival and 3 for removal, handled
			// in DiskEventArrivedHandler.
			_diskWatcher = new PRIRORA.UtilsLib.Platform.WmiWatcher(queryString, DiskEventArrivedHandler, Tracer);

			// Create and Start our Update Timer.
			_updateTimer = new System.Threading.Timer(CheckerThread, null, CheckInterval, CheckInterval);
		}

		/////////////////////////////////////////////////////////
		///  PROPERTIES	///

		// This is the handler clients can set to receive
		// notifications for when a drive is inserted.
		public DiskChangeHandler DiskAddHandler
		{
			get
			{
				return _diskAddHandler;
			}

			set
			{
				_diskAddHandler = value;
			}
		}

		// This is the handler clients can set to receive
		// notifications for when a drive is removed.
		public DiskChangeHandler DiskRemHandler
		{
			get
			{
				return _diskRemHandler;
			}

			set
			{
				_diskRemHandler = value;
			}
		}

        // This is the name of the System Data Drive

		public string SystemDataDriveName
		{
			get
			{
                return _Manager.BasicPrimaryRootName;
			}
		}

		public string UserDataDriveName
		{
			get
			{
				return _Manager.PrimaryRootName;
			}
		}

		public List<DriveItem> GetAvailableDrives()
		{
			// The drive must be available for it to be an available drive.
			return _Manager.GetAvailableDrives().Select( di => new DriveItem( di.SystemDriveInfo ) { UserName = di.UserName }).ToList();
		}

		public string GetUserPath(string windowsPath)
		{
			string path = "?";

			// Paths of two characters or fewer, such as "C:", return "?"; longer ones swap the
			// drive prefix for its label, so "E:\a.txt" becomes "USB1\a.txt".
			if ( windowsPath.Length > 2 )
			{
                path = _Manager.GetUserName(windowsPath) + windowsPath.Substring(2);
			}

			return path;
		}

        public string GetDriveUserName(string windowsDriveName)
        {
            return _Manager.GetUserName(windowsDriveName);
        }
		/// <summary>
		/// Return the number of bytes in the specified disk root, or 0 if the root is not available.
		///
		/// You should interpret this disk size as how much space available for user files,
		/// *not* the total disk space.  For the system disk, we subtract off the space
		/// allocated for system files.
		/// </summary>
		/// <param name="diskRoot"> The disk root, as a windows path, eg "c:\" for the primary root. </param>
		/// <returns> The free space if available, otherwise 0</returns>
		public long GetAvailableSpace( string diskRoot )
		{
			long freeSpace = 0L;

			DriveInfo diskInfo = GetDriveInfoFromPath(diskRoot);

			if ( null != diskInfo && diskInfo.IsReady )
			{
				freeSpace = diskInfo.AvailableFreeSpace;

				if ( SystemDataDriveName == diskInfo.Name || UserDataDriveName == diskInfo.Name)
				{
					// This drive is the system data drive, so subtract off the 2GB partition.
					// This will still report the correct amount even when the drive is 2TB or more.
					freeSpace -= SystemPartitionSize;

					// Clamped at zero since a primary drive with under 2 GiB free would go
					// negative; total size is not clamped.
					if ( freeSpace < 0 )
					{
						freeSpace = 0;
					}
				}
			}

			return freeSpace;
		}


		/// <summary>
		/// Returns the capacity of a disk.
		/// </summary>
		/// <param name="diskRoot">This can be the Mac version of the disk root, "/" for primary, or the Windows version "c:\"</param>
		/// <returns>0 if the drive is not available, otherwise returns capacity</returns>
		public long GetTotalDiskSize( string diskRoot )
		{
			long totalSize = 0;

			DriveInfo diskInfo = GetDriveInfoFromPath(diskRoot);

			if ( null != diskInfo && diskInfo.IsReady )
			{
				totalSize = diskInfo.TotalSize;

				if ( SystemDataDriveName == diskInfo.Name || UserDataDriveName == diskInfo.Name)
				{
					// This drive is the system data drive, so subtract off the 2GB partition.
					// This will still report the correct amount even when the drive is 2TB or more.
					totalSize -= SystemPartitionSize;
				}
			}

			return totalSize;
		}


		/// <summary>
		/// Diagnostic method to get all drive names. Used only for testing and debugging. This
		/// method should not be called in released code.
		/// </summary>
		/// <returns>an array of the names of the drives on this system</returns>
		public List<string> DiagGetAllDriveNames()
		{
			return DriveInfo.GetDrives().Select( d => d.Name + ": " + d.DriveType + ( d.IsReady ? " (Ready)" : " (Not ready)" ) ).ToList();
		}


		/// <summary>
		/// Largely for testing and insanity checks, causes us to actually go check the state of all our drives and
		/// raise the drive space signal.
		/// </summary>
		///
		/// <param name="update"> Whether to force an update event (if not, one is done if the available space changes). </param>
		public void UpdateDriveSpace( bool update )
		{
            try
            {
                lock (_updateLock)
                {
                    DriveInfo[] drives = DriveInfo.GetDrives();
                    var driveValues = new List<DriveSpaceInfoValueEventArgs.DriveSpaceInfo>();

                    foreach (DriveInfo drive in drives)
                    {
                        // Drives new since the last pass are not compared, so plugging one in
                        // alone does not set update here.
                        if (_lastFreeSpace.ContainsKey(drive.Name) && drive.IsReady)
                        {
                            Int64 delta = Math.Abs(_lastFreeSpace[drive.Name] - drive.AvailableFreeSpace);
                            if (delta > MinimumFreeSpaceForDecreaseBytes)
                            {
                                Tracer.TraceEvent(TraceEventType.Verbose, 0, "Disk {0} space changed by {1} bytes", drive.Name, delta);
                                update = true; // something changed.
                            }
                        }
                    }

                    // The table is rebuilt from ready drives only, so a drive that is not ready
                    // loses its baseline and is skipped next pass.
                    _lastFreeSpace.Clear();
                    foreach (DriveInfo drive in drives)
                    {
                        if (drive.IsReady)
                        {
                            _lastFreeSpace.Add(drive.Name, drive.AvailableFreeSpace);

                            // When anything changed, every ready drive is reported, not just the
                            // one that changed.
                            if (update)
                            {
                                driveValues.Add(
                                    new DriveSpaceInfoValueEventArgs.DriveSpaceInfo()
                                    {
                                        DriveName = drive.Name,
                                        DriveCapacity = GetTotalDiskSize(drive.Name),
                                        DriveAvailableSpace = GetAvailableSpace(drive.Name)
                                    }
                                );
                            }
                        }
                    }

                    if (driveValues.Any())
                    {
                        OnDriveSpaceChanged(driveValues);
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "UpdateDriveSpace: Exception {0}", e);
            }
		}

		/// <summary>
		/// Given any path, return the drive that it's on, or null if none.
		/// </summary>
		/// <param name="path"> The path to find a drive for.</param>
		/// <returns> The drive. Return null if we cannot get the root from path.</returns>
		private DriveInfo GetDriveInfoFromPath(string path)
		{
			DriveInfo drive = null;

			if (null != path)
			{
				// Get the root of the given path, in order to find the drive.
				string root = Path.GetPathRoot(path).ToUpper();

				// Now find the drive that this root is on.
				drive = DriveInfo.GetDrives()
									.FirstOrDefault(d => d.Name == root);

				if(null == drive)
				{
					Tracer.TraceEvent(TraceEventType.Error, 0, "GetDriveInfoFromPath: Could not get the drive root from " + path);
				}
			}

			return drive;
		}

		private void DiskEventArrivedHandler( object sender, EventArrivedEventArgs e )
		{
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "DiskEventArrivedHandler: event {0}",
				e.NewEvent.GetText(TextFormat.Mof));

			try
			{
				UInt16 EventType = (UInt16)e.NewEvent["EventType"];
				string DriveName = (string)e.NewEvent["DriveName"];

                // The drive table is refreshed before the handlers run so they see the new drive's
                // label.
                _Manager.UpdateAllDrives();

				if ( 2 == EventType )
				{
					// Inserted.
					Tracer.TraceEvent(TraceEventType.Information, 0, "DiskManager: Drive {0} was inserted", DriveName);
					if (null != _diskAddHandler)
					{
						_diskAddHandler(DriveName);
					}
				}
				else if ( 3 == EventType )
				{
					// Removed.
					Tracer.TraceEvent(TraceEventType.Information, 0, "DiskManager: Drive {0} was removed", DriveName);
					if ( null != _diskRemHandler)
					{
						_diskRemHandler(DriveName);
					}
				}

				// Forces a space event after any volume change, whatever its type.
				UpdateDriveSpace(true);
			}
			catch ( Exception exc )
			{
				Tracer.TraceEvent(TraceEventType.Error, 0, "DiskManager.EventArrived: Exception : " + exc);
			}
		}

        private enum CheckerState
        {
            Error = 1,
            Checking,
            Debug,
            Assert
        }

		private void CheckerThread( object state )
		{
			try
			{
				ThreadManager.AddAndSetDebugName( "DiskSpaceChecker" );

				// Skips this tick while the previous check is still running, since the timer fires
				// every 5 s regardless.
				if ( _checkerIsBusy )
				{
					return;
				}

				_checkerIsBusy = true;
				UpdateDriveSpace(false);
				// If UpdateDriveSpace threw past its own catch the flag would stay set, but it
				// catches all exceptions itself.
				_checkerIsBusy = false;
			}
			catch ( Exception exc )
			{
				Tracer.TraceEvent(TraceEventType.Error, 0, "CheckerThread: Exception {0}", exc);
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void OnDriveSpaceChanged( List<DriveSpaceInfoValueEventArgs.DriveSpaceInfo> driveValues )
		{
			if ( DriveSpaceChanged != null )
			{
				DriveSpaceChanged(this, new DriveSpaceInfoValueEventArgs(driveValues));
			}
		}

		private void OnShutDown( object sender, EventArgs e )
		{
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "OnShutDown: Disposal taking place.");

			Dispose();
		}

	    public delegate void DiskChangeHandler( string diskName );
	}
}
