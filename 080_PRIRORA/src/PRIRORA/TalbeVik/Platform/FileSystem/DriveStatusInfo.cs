/*
 * Holds one drive's DriveInfo, its availability flag, its user-facing name and the drive type it
 * was first registered with. CurrentDrives keeps one per drive letter and updates the DriveInfo
 * and availability in place on each re-scan.
 */
using System.IO;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
	public class DriveStatusInfo
	{
		private DriveInfo _SystemDriveInfo;
		private bool _Available;
		private string _UserName;
	    private DriveType addedDriveType;

		/// <summary>
		/// UserName starts null here. CurrentDrives sets it, and overrides IsAvailable, through an
		/// object initializer.
		/// </summary>
		public DriveStatusInfo( DriveInfo d )
		{
			SystemDriveInfo = d;
			IsAvailable = d.IsReady;
			AddedDriveType = d.DriveType;
		}

		public DriveStatusInfo( DriveStatusInfo other )
		{
			SystemDriveInfo = other.SystemDriveInfo;
			UserName = other.UserName;
			IsAvailable = other.IsAvailable;
			AddedDriveType = other.AddedDriveType;
		}

		public DriveInfo SystemDriveInfo
		{
			get
			{
				return _SystemDriveInfo;
			}
			set
			{
				_SystemDriveInfo = value;
			}
		}

		public bool IsAvailable
		{
			get
			{
				return _Available;
			}
			set
			{
				_Available = value;
			}
		}

		public string UserName
		{
			get
			{
				return _UserName;
			}
			set
			{
				_UserName = value;
			}
		}

	    /// <summary>
	    /// Set only by the constructors, so it keeps the type seen when the drive was first added.
	    /// CountDrivesOfType relies on that.
	    /// </summary>
	    public DriveType AddedDriveType
	    {
		    get { return addedDriveType; }
		    private set { addedDriveType = value; }
	    }
	}
}
