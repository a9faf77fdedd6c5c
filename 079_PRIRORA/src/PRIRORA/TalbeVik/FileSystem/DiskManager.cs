namespace PRIRORA.TalbeVik.FileSystem
{
	using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
	using System.Management;
  using System.Threading;

  using Severity;

  using PRIRORA.NetworkTypes;
  using PRIRORA.Severity;
  using PRIRORA.UtilsLib;

  using UtilsLib;

	public class DiskManager : IDisposable
  {
    #region Constants

	  public const long OneMegabyte = 1048576;
	  public const long OneGigabyte = 1073741824;

	  /// <summary>
	  /// Drive space reserved for Windows
	  /// </summary>
	  private const long WindowsReservedSpace = 0x80000000;

	  #endregion

    #region Data members

    /// <summary>
    /// Used to manage a WMI query the will notify of with USB stick insertion and removal
    /// </summary>
    private readonly WmiWatcher volumeWatcher;

    /// <summary>
    /// The drives currently known, with their user-friendly names
    /// </summary>
    private readonly global::TalbeVik.CurrentDrives currentDrives = new global::TalbeVik.CurrentDrives();

    #endregion

    #region Delegates & Events

    /// <summary>
    /// Callback for when drives are added or removed
    /// </summary>
    /// <param name="diskName">The name of the drive that was added or removed, e.g. "F:"</param>
    public delegate void DiskChangeHandler(string diskName);

    /// <summary>
    /// Callback when the available free space of any drives have changed
    /// </summary>
    public EventHandler<DriveSpaceInfoValueEventArgs> DriveSpaceChanged;

    /// <summary>
    /// Callback when a disk as been added - for example a USB stick added
    /// </summary>
    private DiskChangeHandler diskAddHandler;

    /// <summary>
    /// Callback when a disk as been removed - for example a USB stick removed
    /// </summary>
    private DiskChangeHandler diskRemoveHandler;

    /// <summary>
    /// Used to synchronize all thread access
    /// </summary>
    private readonly object firstSyncObject = new object();

    ///   <summary>
    ///   Used to store the state of drive avaialble for the purpose of comparison to see if drives added, removed or changed
    ///   </summary>
    private readonly Dictionary<string, long> driveFreeSpace = new Dictionary<string, long>();

    /// <summary>
    /// The time interval of checks on drive space.
    /// </summary>
    private const int CheckInterval = 5 * 1000;

    /// <summary>
    /// Set once the object has been disposed
    /// </summary>
    private bool disposed;

    /// <summary>
    /// Set while a periodic space check is running
    /// </summary>
    private bool isChecking;

    /// <summary>
    /// Timer for the periodic space checks
    /// </summary>
    private readonly Timer checkTimer;

    #endregion

    #region Constructor
	  public DiskManager()
    {
      // In shutdown, the app will inform all interested parties so we can cleanup.
      LifetimeManagement.OnShutDown += this.OnShutDown;

      // FindSystemDrives must run before RefreshDrives. MakeUserDriveName and IsDriveAvailable
      // read SystemDriveName and UserDriveName, which throw while those fields are still null.
      this.currentDrives.FindSystemDrives();
      this.currentDrives.RefreshDrives();

      // Start listening for drive inserted or removed messages
      this.volumeWatcher = new WmiWatcher("SELECT * FROM Win32_VolumeChangeEvent", this.EventArrived, traceSource);

      // Setup periodic polling to free space on all drives
      this.checkTimer = new Timer(this.CheckActivity, null, DiskManager.CheckInterval, DiskManager.CheckInterval);
	    }
    #endregion

    #region Properties

    ///  <summary>
    ///  Trace source to be used by this class for logging
    ///  </summary>
    static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DiskManager", SourceLevels.Information);

    #endregion

    #region Methods

		///  <summary>
		///  Release managed and optionally release unmanaged resources
		///  </summary>
		///  <param name="disposing">TRUE to release both managed and unmanaged resources; FALSE to release only unmanaged resources</param>
		protected virtual void Dispose(bool disposing)
    {
      // OnShutDown and callers may both dispose, so the second call returns here.
      if (disposed)
      {
        // Dispose has already occurred
        return;
      }

      // If disposing equals true, dispose all managed and unmanaged resources.
      if (disposing)
      {
        // Dispose managed resources
        if (this.volumeWatcher != null)
        {
          this.volumeWatcher.Dispose();
        }

        if (this.checkTimer != null)
        {
          this.checkTimer.Dispose();
        }
      }

      // Call the appropriate methods to clean up
      // unmanaged resources here
      // If disposing is false, only the following code is executed
      disposed = true;
		}

    /// <summary>
    /// Dispose function
    /// </summary>
    public void Dispose()
    {
      // Dispose of unmanaged resources
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Gets or sets a callback for when a drive is added (inserted).
    /// </summary>
    /// <value>
    /// A callback.
    /// </value>
    public DiskChangeHandler DiskAddHandler
    {
      get
      {
        return this.diskAddHandler;
      }
      set
      {
        this.diskAddHandler = value;
      }
    }

    /// <summary>
    /// Gets or sets a callback for when a drive is removed (e.g. USB storage device extracted).
    /// </summary>
    /// <value>
    /// A callback.
    /// </value>
    public DiskChangeHandler DiskRemHandler
    {
      get
      {
        return this.diskRemoveHandler;
      }
      set
      {
        this.diskRemoveHandler = value;
      }
    }

	  public string SystemDataDriveName
	  {
		  get
		  {
			  return this.currentDrives.SystemDriveName;
		  }
	  }


	  public string UserDataDriveName
	  {
		  get
		  {
			  return this.currentDrives.UserDriveName;
		  }
	  }

    public List<DriveItem> GetAvailableDrives()
    {
      return this.currentDrives.GetAvailableDrives().Select(drive => new DriveItem(drive.SystemDriveInfo) { UserName = drive.UserName }).ToList();
    }

	  public string GetUserPath(string windowsPath)
    {
      // Swaps the two-character drive prefix for the friendly name. For example "J:\docs" becomes
      // "USB1\docs". Inputs of two characters or fewer give "?".
      if (windowsPath.Length > 2)
      {
        return this.currentDrives.GetUserDriveName(windowsPath) + windowsPath.Substring(2);
      }
      return "?";
    }

	  public string GetDriveUserName(string windowsDriveName)
    {
      return this.currentDrives.GetUserDriveName(windowsDriveName);
    }

    /// <summary>
    /// Get the free available space of the disk.
    /// Usually this is identical to GetFreeDiskSpace and GetTotalDiskSize, but if this is a system drive, the size is responsible for differences...
    /// </summary>
    /// <param name="diskRoot">The disk.</param>
    /// <returns>Number of free bytes.</returns>
    public long GetAvailableSpace(string diskRoot)
    {
      long returnValue = 0;

      DriveInfo driveInfo = this.GetDriveInfoFromPath(diskRoot);
      if (driveInfo != null && driveInfo.IsReady)
      {
        returnValue = driveInfo.AvailableFreeSpace;

        // if this is the system drive, remove the size of Windows reserved space (2Gb), so the barometer is more accurate...
        if (driveInfo.Name == this.SystemDataDriveName || driveInfo.Name == this.UserDataDriveName)
        {
          // WindowsReservedSpace is 0x80000000 = 2,147,483,648 bytes (2 GiB). With 5 GiB free on
          // the system or user drive this reports 3 GiB. With 1 GiB free the result is clamped to
          // 0.
          returnValue -= DiskManager.WindowsReservedSpace;
          if (returnValue < 0)
          {
            returnValue = 0;
          }
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Gets the total size of the disk.
    /// </summary>
    /// <param name="diskRoot">The disk.</param>
    /// <returns>Number of bytes.</returns>
    public long GetTotalDiskSize(string diskRoot)
    {
      long returnValue = 0;

      DriveInfo driveInfo = this.GetDriveInfoFromPath(diskRoot);
      if (driveInfo != null && driveInfo.IsReady)
      {
        returnValue = driveInfo.TotalSize;

        // if this is the system drive, remove the size of Windows reserved space (2Gb), so the bar is bigger...
        if (driveInfo.Name == this.SystemDataDriveName || driveInfo.Name == this.UserDataDriveName)
        {
          // Subtracts the same 2 GiB as GetAvailableSpace, so capacity and free space share one
          // baseline for the system and user drives.
          returnValue -= DiskManager.WindowsReservedSpace;
        }
      }
      return returnValue;
    }

    ///  <summary>
    /// Gets a list of all drive names.
    ///  </summary>
    ///  <returns>A collection of all drive names.</returns>
    public List<string> DiagGetAllDriveNames()
    {
      return DriveInfo.GetDrives().Select(drive => drive.Name + ": " + drive.DriveType + (drive.IsReady ? " (Ready)" : " (Not ready)")).ToList();
    }

    /// <summary>
    /// Publish new disk space info
    /// </summary>
    /// <param name="update">The update - force an update</param>
    public void UpdateDriveSpace(bool update)
    {
      try
      {
        // The timer callback passes update=false and EventArrived passes true. The lock keeps
        // their runs from overlapping on driveFreeSpace and from interleaving publishes.
        lock (this.firstSyncObject)
        {
          DriveInfo[] drivesInfo = DriveInfo.GetDrives();
          var drivesToPublish = new List<DriveSpaceInfoValueEventArgs.DriveSpaceInfo>();

          // Check if any available space has changed
          foreach (DriveInfo driveInfo in drivesInfo)
          {
            if (this.driveFreeSpace.ContainsKey(driveInfo.Name) && driveInfo.IsReady)
            {
              // The comparison is against the previous poll only. A drive missing from the last
              // snapshot, because it is new or was not ready, never triggers publishing on its
              // own. Example: 500 MB free last time and 498.5 MB now is a 1.5 MB change, which is
              // over the 1 MB threshold, so everything is published.
              long changeInFreeSpace = Math.Abs(this.driveFreeSpace[driveInfo.Name] - driveInfo.AvailableFreeSpace);

              // Publish if the valid has changed by at least a megabyte
              if (changeInFreeSpace > DiskManager.OneMegabyte)
              {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Disk {0} space changed by {1} bytes", driveInfo.Name, changeInFreeSpace);

                // Do not check anymore, will  publish everything available
                update = true;
              }
            }
          }

          // Clear the collection so we can repopulate.
          this.driveFreeSpace.Clear();

          // The snapshot is rebuilt from ready drives only. A drive that goes not ready drops out,
          // and when it comes back it is recorded fresh rather than compared.
          foreach (DriveInfo driveInfo in drivesInfo)
          {
            if (driveInfo.IsReady)
            {
              this.driveFreeSpace.Add(driveInfo.Name, driveInfo.AvailableFreeSpace);

              // Create the list for publishing if have been asked, or just found a space change above
              if (update)
              {
                // Once any single drive passes the threshold, every ready drive is published, not
                // just the one that changed.
                drivesToPublish.Add(new DriveSpaceInfoValueEventArgs.DriveSpaceInfo
                {
                  DriveName = driveInfo.Name,
                  DriveCapacity = this.GetTotalDiskSize(driveInfo.Name),
                  DriveAvailableSpace = this.GetAvailableSpace(driveInfo.Name)
                });
              }
            }
          }

          if (drivesToPublish.Any())
          {
            this.OnDriveSpaceChanged(drivesToPublish);
          }
        }
      }
      catch (Exception x)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, "UpdateDriveSpace: Exception {0}", x);
      }
    }

    ///  <summary>
    /// Gets the drive information from the specified path.
    ///  </summary>
    ///  <param name="path">The path.</param>
    ///  <returns>Drive information from the specified path.</returns>
    private DriveInfo GetDriveInfoFromPath(string path)
    {
      DriveInfo result = null;
      if (path != null)
      {
        // DriveInfo.Name has the form "C:\", so the root is upper-cased to match. For example
        // "c:\data\x" gives "C:\".
        string root = Path.GetPathRoot(path).ToUpper();
      result = DriveInfo.GetDrives().FirstOrDefault(drive => drive.Name == root);

      if (result == null)
      {
          DiskManager.traceSource.TraceEvent(TraceEventType.Error, 0, "GetDriveInfoFromPath: Could not get the drive root from " + path);
        }
      }

      return result;
    }

    ///  <summary>
    /// Called when a WMI event's issued (drive added or removed)
    ///  </summary>
    ///  <param name="sender">Object's we're listening to</param>
    ///  <param name="e">Event information</param>
    private void EventArrived(object sender, EventArrivedEventArgs e)
    {
      DiskManager.traceSource.TraceEvent(TraceEventType.Verbose, 0, "DiskEventArrivedHandler: event {0}", e.NewEvent.GetText(TextFormat.Mof));

      // Drives are refreshed before the handlers fire, so a handler calling GetUserPath sees the
      // new names. Event types other than 2 and 3 still refresh the drives and force a publish.
      try
      {
        // UInt16   EventType;
        // DMTF change event indicating the type of change such as a configuration change, 
        // docking or a device insert/remove event.This enumeration is defined in the WMI 
        // Framework extended enumerations that are in the 40000-40250 range. The complete list is:
        //
        // 1: UNKNOWN - "Unknown"
        // 2: DEVICE_INSERT - "Device Insert" A device was inserted and a new hardware configuration is in effect.
        // 3: DEVICE_REMOVE - "Device remove" A device was removed and a new hardware configuration is in effect.
        // 4: DOCKIN - "Docking" The user has docked to a network.
        // 5: CONFIGCHANGE - "Configuration Change" The hardware configuration changed without the insertion or removal of a device. 
        //
        // We are interested in only #2 and #3.
        UInt16 eventType = (UInt16)e.NewEvent["EventType"];

        // Contains the device id or drive letter associated with the new hardware
        string diskName = (string)e.NewEvent["DriveName"];

        // Re-create the disks collection
        this.currentDrives.RefreshDrives();

        // Event 2 is a drive insert
        if (eventType == 2)
        {
          DiskManager.traceSource.TraceEvent(TraceEventType.Information, 0, "DiskManager: Drive {0} was inserted", diskName);

          if (this.diskAddHandler != null)
          {
            // Fire the event for anyone listening
            this.diskAddHandler(diskName);
          }
        }
          //  Event 3 is a drive removal
        else if (eventType == 3)
        {
          DiskManager.traceSource.TraceEvent(TraceEventType.Information, 0, "DiskManager: Drive {0} was removed", diskName);

          if (this.diskRemoveHandler != null)
          {
            // Fire the event for anyone listening
            this.diskRemoveHandler(diskName);
          }
        }

        // Update the free disk space
        this.UpdateDriveSpace(true);
      }
      catch (Exception x)
      {
        DiskManager.traceSource.TraceEvent(TraceEventType.Error, 0, "DiskManager.EventArrived: Exception : " + x);
      }
    }

    /// <summary>
    /// Used to periodically check the available space on the available drives
    /// </summary>
    /// <param name="state">Should be NULL</param>
    private void CheckActivity(object state)
    {
      try
      {
        ThreadManager.AddAndSetDebugName("DiskSpaceChecker");

        // The timer fires every 5 s regardless of how long a run takes. A tick that arrives while
        // a check is still running is skipped instead of queued.
        if (this.isChecking)
        {
          // Method currently running
          return;
        }

        this.isChecking = true;
        this.UpdateDriveSpace(false);
        this.isChecking = false;
      }
      catch (Exception x)
      {
        DiskManager.traceSource.TraceEvent(TraceEventType.Error, 0, "CheckerThread: Exception {0}", x);
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    /// <summary>
    /// Called when the free space has changed on one, or more, drives
    /// </summary>
    /// <param name="drivesToPublish">A list of drive space details</param>
    private void OnDriveSpaceChanged(List<DriveSpaceInfoValueEventArgs.DriveSpaceInfo> drivesToPublish)
    {
      if (this.DriveSpaceChanged != null)
      {
        this.DriveSpaceChanged(this, new DriveSpaceInfoValueEventArgs(drivesToPublish));
      }
    }

    /// <summary>
    /// App is ending - do clean up...
    /// </summary>
    /// <param name="sender">NULL</param>
    /// <param name="e">NULL</param>
    private void OnShutDown(object sender, EventArgs e)
    {
      DiskManager.traceSource.TraceEvent(TraceEventType.Verbose, 0, "OnShutDown: Disposal taking place.");
      this.Dispose();
    }

    #endregion


    /// <summary>
    /// Object reference to the respective drives
    /// </summary>
    private enum DriveReference
		{
			/// <summary>
			/// The system drive - i.e. the one with the operating system
			/// </summary>
			SystemDrive = 1,

			/// <summary>
			/// The user drive, e.g. PRIRORA drive or J:
			/// </summary>
			UserDrive = 2,

			/// <summary>
			/// The USB storage drive (could be null if not present on startup).
			/// </summary>
			UsbDrive = 3,

			/// <summary>
			/// An extra network drive to store backups.
			/// </summary>
			NetworkDrive = 4
		}
	}
}

namespace TalbeVik
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;

  using PRIRORA.Severity;
  using PRIRORA.TalbeVik.FileSystem;

  using PRIRORA.UtilsLib;

  /// <summary>
  /// Manage lookup of drives in the propert order
  /// </summary>
  internal class CurrentDrives
  {
    /// <summary>
    /// The folder for the root folder - also used to create the local app folder
    /// </summary>
    private const string SystemFolderName = "SYS";

    /// <summary>
    /// The 1st hard drive sub-folder.
    /// </summary>
    private const string HardDriveName = "HD";

    /// <summary>
    /// Unknown drive type - not used
    /// </summary>
    private const string UnknownDriveName = "DSK";

    /// <summary>
    /// The 1st hard drive - root folder of the factory provisioned sub folder
    /// </summary>
    private DriveInfo systemDrive = null;

    /// <summary>
    /// The 2nd hard drive (if exists).
    /// </summary>
    private DriveInfo userDrive = null;

    /// <summary>
    /// All the listed drives
    /// </summary>
    private readonly Dictionary<string, DriveStatusInfo> drives = new Dictionary<string, DriveStatusInfo>();

    /// <summary>
    /// Thread sync lock object
    /// </summary>
    private readonly object syncLock = new object();
    #region ctors
    public CurrentDrives()
    {

    }
    #endregion
    #region privates

    ///  <summary>
    ///  Trace source to be used by this class for logging
    ///  </summary>
    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("CurrentDrives");

    #endregion

    #region Properties
    public string SystemDriveName
    {
      get
      {
        // Valid only after FindSystemDrives has set systemDrive.
        return this.systemDrive.Name;
      }
    }

    public string UserDriveName
    {
      get
      {
        return this.userDrive.Name;
      }
    }

    #endregion

    #region methods


    /// <summary>
    /// Find the system drive and the user drive.
    /// </summary>
    public void FindSystemDrives()
    {
      DriveInfo[] drivesInfo = DriveInfo.GetDrives();

      // find system drive position
      int index = Array.FindIndex(drivesInfo, drive => drive.Name == "C:\\");

      // found system drive
      if (index >= 0)
      {
        // found system drive
        this.systemDrive = drivesInfo[index];

        // if system drive is C: and there are at least 2 drives...
        if (ProcessUtil.IsOnAConsole && index + 1 < drivesInfo.Length)
        {
          // if system drive is C: then second drive is the PRIRORA drive
          this.userDrive = drivesInfo[index + 1];
        }
        else {
          // Off a console, or when no drive follows C:, the user drive is C: itself, so both names
          // resolve to the same drive.
          this.userDrive = this.systemDrive;
        }
      }
      else
      {
        CurrentDrives.traceSource.TraceEvent(TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!");
        // This propagates out of the DiskManager constructor, so no instance exists on a machine
        // without C:.
        throw new InvalidOperationException("Cannot find C: disk drive!");
      }
    }

    public void ResetDrives()
    {
      lock (syncLock)
      {
        // reset all drives
        foreach (KeyValuePair<string, DriveStatusInfo> entry in drives)
        {
          entry.Value.IsAvailable = false;
        }
      }
    }

    public void RefreshDrives()
    {
      // reset all drives as unavailable
      ResetDrives();

      lock (syncLock)
      {
        // then update all drives found
        foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
        {
          this.UpdateDrive(driveInfo);
        }
      }
    }

    /// <summary>
    /// Resolve system/user friendly drive names into machine drive names - e.g. J: to USB. 
    /// </summary>
    /// <param name="driveName">The drive name to convert - a drive name "J:" or a path.</param>
    /// <returns>The friendly machine name, or "DSK" if it doesn't exist.</returns>
    public string GetUserDriveName(string driveName)
    {
      lock (syncLock)
      {
        DriveStatusInfo driveStatus;
        // Works for either a bare drive name or a full path, because only the first two characters
        // are used as the key.
        if (this.drives.TryGetValue(this.GetDriveLetter(driveName), out driveStatus))
        {
          return driveStatus.UserName;
        }
      }

      // could not find a user drive letter
      return CurrentDrives.UnknownDriveName;
    }

    public List<DriveStatusInfo> GetAvailableDrives()
    {
      lock (syncLock)
      {
        return this.drives.Values.Where(drive => drive.IsAvailable).ToList();
      }
    }


    #endregion
    private void UpdateDrive(DriveInfo driveInfo)
    {
      try
      {
        if (CurrentDrives.traceSource.Switch.ShouldTrace(TraceEventType.Information))
        {
          CurrentDrives.traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateDrive called with type={0} name={1} isready={2}", driveInfo.DriveType, driveInfo.Name, driveInfo.IsReady);
        }

        string key = this.GetDriveLetter(driveInfo.Name);
        // A known letter keeps its original UserName and AddedDriveType. A different device later
        // mounted on the same letter inherits that name.
        if (this.drives.ContainsKey(key))
        {
          // already know this drive just update the available flag
          this.drives[key].SystemDriveInfo = driveInfo;
          // Entries are only flagged, never removed, so a drive that has gone stays listed but
          // unavailable.
          this.drives[key].IsAvailable = this.IsDriveAvailable(driveInfo);

          CurrentDrives.traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateDrive updated {0} {1} {2}", this.drives[key].SystemDriveInfo.Name, this.drives[key].UserName, this.drives[key].IsAvailable);
        }
        else
        {
          // new drive
          var driveStatus = new DriveStatusInfo(driveInfo);

          // generate a user drive letter
          driveStatus.UserName = this.MakeUserDriveName(driveInfo);

          // set the available flag
          driveStatus.IsAvailable = this.IsDriveAvailable(driveInfo);

          // add to array of drives
          this.drives[key] = driveStatus;

          CurrentDrives.traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateDrive added {0} {1}", driveStatus.SystemDriveInfo.Name, driveStatus.UserName);
        }
      }
      catch (Exception x)
      {
        CurrentDrives.traceSource.TraceEvent(TraceEventType.Error, 0, "UpdateDrive threw {0}", x);
      }
    }

    /// <summary>
    /// Generate an appropriate name for drives of known types
    /// </summary>
    /// <param name="driveType">Type of drive</param>
    /// <returns>The drive type name, or "DSK" if unrecognized</returns>
    private string GetDriveTypeName(DriveType driveType)
    {
      switch (driveType)
      {
        case DriveType.Fixed:
          return CurrentDrives.HardDriveName;

        case DriveType.Network:
          return "NET";

        case DriveType.Removable:
          return "USB";

        case DriveType.CDRom:
          return "CD";

        default:
          return CurrentDrives.UnknownDriveName;
      }
    }

    /// <summary>
    /// Update user (friendly) drive name
    /// </summary>
    /// <param name="driveInfo">The drive to name</param>
    /// <returns>A friendly drive name</returns>
    private string MakeUserDriveName(DriveInfo driveInfo)
    {
      // the index of the drive in its group - e.g. if there were three removable drives, then the third drives index is 3
      int index = this.CountDrivesOfType(driveInfo.DriveType) + 1;

      // if it's local... more complicated!
      if (driveInfo.DriveType == DriveType.Fixed)
      {
        // the system and sld drives are different
        if (ProcessUtil.IsOnAConsole && driveInfo.Name == this.SystemDriveName)
        {
          // if there's two drives, the SYS is the system drive (C:)
          return CurrentDrives.SystemFolderName;
        }
        else if (driveInfo.Name == this.UserDriveName)
        {
          // there's more than one drive so the PRIRORA is the non-system drive
          return CurrentDrives.HardDriveName;
        }
        else
        {
          // there's more than two drives so the local drives are numbered HD2, and 3...
          return CurrentDrives.HardDriveName + index;
        }
      }
      else
      {
        // sometimes we can have more than one drive of the same type - like removabe, CDRom or regular 
        // then the additional drives are numbered from two.
        return this.GetDriveTypeName(driveInfo.DriveType) + index;
      }
    }

    /// <summary>
    /// Search for the number of drives are similar to the one given.
    /// </summary>
    /// <param name="driveType">The drive type to look for.</param>
    /// <returns>Number of drives types matching criteria.</returns>
    private int CountDrivesOfType(DriveType driveType)
    {
      // Counts every drive ever recorded of this type, including unavailable ones, because entries
      // are never removed. A second USB stick gets USB2 even after the first one is taken out.
      return this.drives.Values.Count(drive => drive.AddedDriveType == driveType);
    }

    ///  <summary>
    /// Determines whether this the specified drive is available.
    ///  </summary>
    ///  <param name="driveInfo">The drive.</param>
    ///  <returns>
    ///   <c>true</c> if the specified drive is available; otherwise, <c>false</c>.
    ///  </returns>
    private bool IsDriveAvailable(DriveInfo driveInfo)
    {
      bool isRemovable = driveInfo.DriveType == DriveType.Removable;
      bool isLocal;

      if (ProcessUtil.IsOnAConsole)
      {
        // On a console, the only fixed drive counted as available is the user drive.
        isLocal = driveInfo.DriveType == DriveType.Fixed && driveInfo.Name == this.UserDriveName;
      }
      else
      {
        // Off a console, any fixed drive whose root directory is not read-only counts as
        // available.
        isLocal = driveInfo.DriveType == DriveType.Fixed && (driveInfo.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0;
      }
      bool isNetwork = driveInfo.DriveType == DriveType.Network;

      // A drive must also be ready, so an empty card reader or CD slot is listed but not
      // available.
      return (isRemovable || isLocal || isNetwork) && driveInfo.IsReady;
    }

    /// <summary>
    /// Get an index in the drive array into the drive letter
    /// as 'drive letter + :' e.g. "C:" is the first two letters of "C:\"
    /// </summary>
    /// <param name="path">A path containing a drive letter</param>
    /// <returns>The drive name from a path</returns>
    private string GetDriveLetter(string path)
    {
      // The dictionary key is the first two characters, so "C:\" and "C:\any\path" both map to
      // "C:". The input needs at least two characters.
      return path.Substring(0, 2);
    }
  }
}

namespace PRIRORA.TalbeVik.FileSystem
{
  using System;
  using System.IO;

  using PRIRORA.NetworkTypes;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Used to encapsulate drive data
  /// </summary>
  public class DriveStatusInfo
  {
    #region Data Members

    /// <summary>
    /// The drive description
    /// </summary>
    private DriveInfo driveInfo = null;

    /// <summary>
    /// Is this drive currently available
    /// </summary>
    private bool isAvailable;

    /// <summary>
    /// The name used to display this drive
    /// </summary>
    private string userName;

    /// <summary>
    /// The type of drive
    /// </summary>
    private DriveType driveType;

    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="DriveStatusInfo"/> class.
    /// </summary>
    /// <param name="d">The drive information.</param>
    public DriveStatusInfo(DriveInfo d)
    {
      this.SystemDriveInfo = d;
      // This value is provisional. UpdateDrive overwrites it with IsDriveAvailable right after
      // construction.
      this.IsAvailable = d.IsReady;
      // The type is fixed at creation, and replacing SystemDriveInfo later does not change it.
      // CountDrivesOfType relies on this value.
      this.AddedDriveType = d.DriveType;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DriveStatusInfo"/> class.
    /// </summary>
    /// <param name="other">Used to initialize another. Deep copy</param>
    public DriveStatusInfo(DriveStatusInfo other)
    {
      this.SystemDriveInfo = other.SystemDriveInfo;
      this.UserName = other.UserName;
      this.IsAvailable = other.IsAvailable;
      this.AddedDriveType = other.AddedDriveType;
    }

    #endregion

    #region Properties

    public DriveInfo SystemDriveInfo
    {
      get
      {
        return this.driveInfo;
      }
      set
      {
        this.driveInfo = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is available.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is available; otherwise, <c>false</c>.
    /// </value>
    public bool IsAvailable
    {
      get
      {
        return this.isAvailable;
      }
      set
      {
        this.isAvailable = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of the drive to be used in the UI.
    /// </summary>
    /// <value>
    /// The drive name as it apepars in the UI.
    /// </value>
    public string UserName
    {
      get
      {
        return this.userName;
      }
      set
      {
        this.userName = value;
      }
    }

    /// <summary>
    /// Gets AddedDriveType.
    /// </summary>
    /// <value>
    /// The drive type.
    /// </value>
    public DriveType AddedDriveType
    {
      get
      {
        return this.driveType;
      }
      private set
      {
        this.driveType = value;
      }
    }

    #endregion
  }

  /// <summary>
  /// Used to find dot extensions in file or directory names
  /// </summary>
  public static class FileExtensionUtilsEx
  {
    #region .Methods

    /// <summary>
    ///  Get last extenstion (i.e. .exe)
    /// </summary>
    ///  <param name="fileOrDirName">The file or directory name to get extension.</param>
    /// <returns>Extension name</returns>
    public static string GetLastExtension(this string fileOrDirName)
    {
      // "archive.tar.gz" gives ".gz". A name without a dot gives an empty string. The input must
      // not be null.
      if (fileOrDirName.Contains("."))
      {
        // get index of last ".". If multiple dots exist.
        int index = fileOrDirName.LastIndexOf(".", System.StringComparison.Ordinal);
        return fileOrDirName.Substring(index);
      }

      return string.Empty;
    }

    /// <summary>
    ///  Get all extensions in a file
    /// </summary>
    ///  <param name="fileOrDirName">The file or directory name to get extensions.</param>
    /// <returns>Extension name</returns>
    public static string GetAllExtensions(this string fileOrDirName)
    {
      // "archive.tar.gz" gives ".tar.gz", starting from the first dot.
      if (fileOrDirName.Contains("."))
      {
        // get index of first ".". If multiple dots exist.
        int index = fileOrDirName.IndexOf(".", System.StringComparison.Ordinal);

        if (index > -1)
        {
          return fileOrDirName.Substring(index);
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Get the file name until the first dot.e.g. gets "file" instead of "file.template.htm"
    /// </summary>
    /// <param name="fileOrDirName">The file or directory name to get name.</param>
    /// <returns>Name with no extensions</returns>
    public static string GetNameWithNoExtensions(this string fileOrDirName)
    {
      if (string.IsNullOrWhiteSpace(fileOrDirName))
      {
        return string.Empty;
      }

      int index = fileOrDirName.IndexOf(".", System.StringComparison.Ordinal);

      // second argument is actually the length, not the end index. 
      // So if no dot is present (i.e. index value is -1), the whole name is returned.
      return FileExtensionUtilsEx.SubstringSafe(0, index, fileOrDirName);
    }

    /// <summary>
    /// Get the file name until the last dot.e.g. gets "file.template" instead of "file.template.htm"
    /// </summary>
    /// <param name="fileOrDirName">The file or directory name to get name.</param>
    /// <returns>Name with no extensions</returns>
    public static string GetNameWithoutFinalExtension(this string fileOrDirName)
    {
      if (string.IsNullOrWhiteSpace(fileOrDirName))
      {
        return string.Empty;
      }

      int index = fileOrDirName.LastIndexOf(".", System.StringComparison.Ordinal);

      // second argument is actually the length, not the end index. 
      // So if no dot is present (i.e. index value is -1), the whole name is returned.
      return FileExtensionUtilsEx.SubstringSafe(0, index, fileOrDirName);
    }

    /// <summary>
    /// Removes the specific extension, if present, from the end of the specified file name.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="extension">The extension.</param>
    /// <returns>Parameter fileName as a string with the extension removed from the end if it was present, otherwise it retuens the same file name.</returns>
    public static string RemoveSpecificExtensionFromEnd(this string fileName, string extension)
    {
      if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(extension))
      {
        return fileName;
      }

      int index = fileName.LastIndexOf(extension, System.StringComparison.Ordinal);

      // marked as end of string.
      if (index + extension.Length == fileName.Length)
      {
        // When the match starts at index 0, the whole name equals the extension. The name is
        // returned unchanged rather than emptied; for example ".htm" stays ".htm".
        if (index > 0)
        {
          return fileName.Substring(0, index);
        }

        return fileName;
      }

      return fileName;
    }

    /// <summary>
    /// Get substring, falling back to the whole source when the range is invalid.
    /// </summary>
    /// <param name="start">The start.</param>
    /// <param name="length">The length.</param>
    /// <param name="source">The source.</param>
    /// <returns>Substring, or the source if the range is invalid</returns>
    private static string SubstringSafe(int start, int length, string source)
    {
      // if indexof is -1 or empty  
      if (string.IsNullOrWhiteSpace(source))
      {
        return source;
      }

      // From GetNameWithNoExtensions, "file.template.htm" gives length 4, which returns "file".
      // When there is no dot, length is -1, which is less than start 0, so the length becomes the
      // whole string and the name is returned unchanged.
      if (length > source.Length || length < start)
      {
        length = source.Length;
      }

      // if indexof is -1 
      if (start < 0)
      {
        return source;
      }

      return source.Substring(start, length);
    }

    #endregion
  }

  public abstract class FileMetadataReader
  {
    #region Methods
		///  <summary>
		///  Get the information about an item (file or folder) at the specified path
		///  </summary>
		///  <param name="itemPath">The item path to get details of.</param>
		///  <returns>Description of the item</returns>
		public virtual FileMetadata GetMetadata(string itemPath)
		{
			FileMetadata metadata = new FileMetadata();

			// A failure while reading notes leaves Notes empty and does not stop the display name
			// from being set.
			GetNotes(metadata, itemPath);
			GetDisplayName(metadata, itemPath);

			return metadata;
		}

		///  <summary>
		/// Gets the display name for this type of file with correct location and support for all the required OSs.
		///  </summary>
		///  <param name="itemName">Name of the item.</param>
		///  <returns>A file name to be displayed to the user.</returns>
		protected abstract string GetNameWithoutExtensions(string itemName);

		///  <summary>
		/// Get the notes for thsi file path
		///  </summary>
		///  <param name="data">The filte meta data to be updated with the retreived notes information.</param>
		///  <param name="itemPath">The item path to get name of</param>
		protected void GetNotes(FileMetadata data, string itemPath)
		{
			try
			{
				if (SystemFilePaths.FileExtensionValid(itemPath))
				{
					data.Notes = FileSystemFuncs.GetComment(itemPath);
				}
			}
			catch (Exception)
			{
				// exceptions can occur if windows can't read the comments - e.g. file un-readable.
				// we have nothing to do anyway but move on
				data.Notes = string.Empty;
			}

		}
		///  <summary>
		/// Get the display name - the user friendly display name of this item.
		///  </summary>
		///  <param name="data">The filte meta data to be updated with the retreived display information.</param>
		///  <param name="itemPath">The item path to get name of</param>
		protected void GetDisplayName(FileMetadata data, string itemPath)
		{
			// get display name for files
			if (File.Exists(itemPath))
			{
				// Extensions are stripped only for existing files. Folders and missing paths keep
				// their full name, including any dots.
				data.DisplayName = this.GetNameWithoutExtensions(Path.GetFileName(itemPath));
			}
			else
			{
				data.DisplayName = Path.GetFileName(itemPath);
			}
		}
		#endregion	
  }

  public abstract class DisplayNameCreator
  {
    public abstract void MakeDisplayName(DirItem di);

    protected void SetNameAndExtension(DirItem di, int extnIndex)
    {
      if (di.IsDirectoryType)
      {
        di.FileExtension = "";
        return;
      }

      // use full item name if extnIndex < 0 (e.g. there is not '.' mark.
      if (extnIndex < 0)
      {
        // With no dot, the whole name is kept and the extension becomes empty.
        extnIndex = di.ItemName.Length;
      }

      di.ItemNameWithoutExtension = di.ItemName.Substring(0, extnIndex);
      di.FileExtension = di.ItemName.Substring(extnIndex);
    }
  }

  public class CommandProgressEventArgs : EventArgs
  {
    private readonly FileCommand? command = null;
    public CommandProgressEventArgs(FileCommand? cmd)
    {
      this.command = cmd;
    }

    public FileCommand? Command
    {
      get
      {
        return this.command;
      }
    }
  }


}
