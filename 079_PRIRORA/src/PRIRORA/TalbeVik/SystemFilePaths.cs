using System;
using System.IO;
using System.Linq;
using PRIRORA.Options;

namespace PRIRORA.TalbeVik
{
	/// <summary>
	/// Helper class to manage directory paths
	/// </summary>
	public static class SystemFilePaths
	{
		#region constructor
		/// <summary>
		/// The static constructor picks the product from build options, checking families in a
		/// fixed order so the first true flag wins. If none is set, the structure stays Unset and
		/// every product folder property throws until a setter is called.
		/// </summary>
		static SystemFilePaths()
		{
			if ( Options.Options.IsBroadcastFamily )
			{
				SetProductFileStructure( ProductFileStructure.TempestBroadcast );
			}
			else if ( Options.Options.IsLiveFamily )
			{
				SetProductFileStructure( ProductFileStructure.TempestLive );
			}
			else if ( Options.Options.IsDanteControllerFamily )
			{
				SetProductFileStructure( ProductFileStructure.DanteController );
			}
			else if ( Options.Options.IsNetworkIoUpdaterFamily )
			{
				SetProductFileStructure( ProductFileStructure.NetworkIoUpdater );
			}
			else if ( Options.Options.IsXlDeskFirmwareUpdaterFamily )
			{
				SetProductFileStructure( ProductFileStructure.XlDeskFirmwareUpdater );
			}
			else if ( Options.Options.IsExercisesFamily )
			{
				SetProductFileStructure( ProductFileStructure.Exercises );
			}
			else if ( Options.Options.IsGroupSnoopFamily )
			{
				SetProductFileStructure( ProductFileStructure.GroupSnoop );
			}
			else if ( Options.Options.IsDanteDotNetTestFamily )
			{
				SetProductFileStructure( ProductFileStructure.DanteDotNetTest );
			}
			else if ( Options.Options.IsDanteUpdateTestFamily )
			{
				SetProductFileStructure( ProductFileStructure.DanteUpdateTest );
			}
			else if ( Options.Options.IsControlRoomCoreFamily )
			{
				SetProductFileStructure( ProductFileStructure.ControlRoomCore );
			}
		}

		#endregion // constructor

		#region public properties

		/// <summary>
		/// Supported products enumeration. Must agree with the switch statements in <see cref="ProductFolderName"/> and <see cref="ProductExportFolderName"/>.
		/// </summary>
		public enum ProductFileStructure
		{
			Unset = 0, ///< string enumerator represents the product as Unset
			TempestLive,  ///< string enumerator represents the product as TempestLive (i.e., "Live")
			TempestBroadcast, ///< string enumerator represents the product as TempestBroadcast (i.e., "SystemT")
			DanteController, ///< string enumerator represents the product as "DanteController"
			NetworkIoUpdater, ///< string enumerator represents the product as "NetworkIoUpdater"
			XlDeskFirmwareUpdater, ///< string enumerator represents the product as "XlDeskFirmwareUpdater"
			Exercises, ///< string enumerator represents the product as "Exercises"
			GroupSnoop, ///< string enumerator represents the product as "GroupSnoop"
			DanteDotNetTest, ///< string enumerator represents the product as "DanteDotNetTest"
			DanteUpdateTest, ///< string enumerator represents the product as "DanteUpdateTest"
			LiveTestHarness, ///< string enumerator represents the product as "LiveTestHarness"
			BroadcastTestHarness, ///< string enumerator represents the product as "BroadcastTestHarness"
			ControlRoomCore, ///< string enumerator represents the product as "ControlRoomCore"
		}

		private static ProductFileStructure appProductFileStructure = ProductFileStructure.Unset;

		public static ProductFileStructure AppProductFileStructure
		{
			get { return appProductFileStructure; }
			private set { appProductFileStructure = value; }
		}

		public const string CurrentLogFileDirName = "CurrentRun";

		public const string IniSuffix = ".ini";
		public const string ConfigSuffix = ".cfg";
		public const string CsvFileSuffix = ".csv";
		public const string HtmlFileSuffix = ".html";
		public const string HtmFileSuffix = ".htm";

		/// <summary>
		/// Set the current product file structure for the application based on the string that can be determined from 
		/// a serial number read from the rear panel of the product.
		/// </summary>
		/// <param name="productHardwarePlatform"></param>
		public static void InitFromProductHardwarePlatform( string productHardwarePlatform )
		{
			// Matching uses substring tests in this order, so a string containing both "Live" and
			// "Broadcast" maps to TempestLive. A null argument throws before any test, and an
			// unmatched string throws without changing the current structure.
			if ( productHardwarePlatform.Contains( "L500" ) || productHardwarePlatform.Contains( "Live" ) )
			{
				SetProductFileStructure( ProductFileStructure.TempestLive );
			}
			else if ( productHardwarePlatform.Contains( "TempestBroadcast" ) || productHardwarePlatform.Contains( "SystemT" ) || productHardwarePlatform.Contains( "Broadcast" ) )
			{
				SetProductFileStructure( ProductFileStructure.TempestBroadcast );
			}
			else if ( productHardwarePlatform.Contains( "NetworkIOController" ) )
			{
				SetProductFileStructure( ProductFileStructure.DanteController );
			}
			else if ( productHardwarePlatform.Contains( "NetworkIOUpdater" ) )
			{
				SetProductFileStructure( ProductFileStructure.NetworkIoUpdater );
			}
			else if ( productHardwarePlatform.Contains( "XLDeskFirmwareUpdater" ) )
			{
				SetProductFileStructure( ProductFileStructure.XlDeskFirmwareUpdater );
			}
			else if ( productHardwarePlatform.Contains( "Exercises" ) )
			{
				SetProductFileStructure( ProductFileStructure.Exercises );
			}
			else if ( productHardwarePlatform.Contains( "GroupSnoop" ) )
			{
				SetProductFileStructure( ProductFileStructure.GroupSnoop );
			}
			else if ( productHardwarePlatform.Contains( "DanteDotNetTest" ) )
			{
				SetProductFileStructure( ProductFileStructure.DanteDotNetTest );
			}
			else if ( productHardwarePlatform.Contains( "DanteUpdateTest" ) )
			{
				SetProductFileStructure( ProductFileStructure.DanteUpdateTest );
			}
			else
			{
				throw new InvalidOperationException( "Cannot set product file structure from product string: '" + productHardwarePlatform + "'" ); 
			}
		}

		/// <summary>
		/// Set the current product file structure for the application
		/// </summary>
		/// <param name="productFileStructure"></param>
		public static void SetProductFileStructure( ProductFileStructure productFileStructure )
		{
			// No validation is done, so callers may set Unset or a value the folder switches do
			// not handle, and later folder lookups will then throw.
			AppProductFileStructure = productFileStructure;
		}

		/// <summary>
		/// True when product enum is set to a known product.
		/// </summary>
		public static bool ProductFileStructureKnown
		{
			get { return AppProductFileStructure != ProductFileStructure.Unset; }
		}

		/// <summary>
		///  Gets the per-user hidden data directory
		/// </summary>
		private static string PerUserHiddenDataDir
		{
			get
			{
				// Each call rereads the platform, so the result is never cached and follows the
				// platform value at the time of the call.
				switch ( ProcessUtil.SoftwarePlatform )
				{
					// On embedded Windows, per-user, common and visible data all resolve to the
					// same drive root, so files from these areas share one folder tree.
					case SoftwarePlatform.WindowsEmbedded:
						return @"D:\";
					case SoftwarePlatform.Windows:
						return Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
					case SoftwarePlatform.MacOS:
						// On macOS this gives the user's Library/Application Support folder under
						// the home directory.
						return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), "Library", "Application Support" );
					default:
						throw new InvalidOperationException( string.Format( "Unhandled application software platform ({0}).", ProcessUtil.SoftwarePlatform ) );
				}
			}
		}

		/// <summary>
		/// Get the common hidden data directory (visible to all users)
		/// </summary>
		public static string CommonHiddenDataDir
		{
			get
			{
				switch ( ProcessUtil.SoftwarePlatform )
				{
					case SoftwarePlatform.WindowsEmbedded:
						return @"D:\";
					case SoftwarePlatform.Windows:
						return Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData );
					case SoftwarePlatform.MacOS:
						// This is the system-wide Library/Application Support folder rather than
						// the per-user one.
						return Path.Combine( "/Library", "Application Support" );
					default:
						throw new InvalidOperationException( string.Format( "Unhandled application software platform ({0}).", ProcessUtil.SoftwarePlatform ) );
				}
			}
		}

		/// <summary>
		/// The user documents area, for non-hidden files.
		/// </summary>
		private static string PerUserVisibleDataDir
		{
			get
			{
				switch ( ProcessUtil.SoftwarePlatform )
				{
					case SoftwarePlatform.WindowsEmbedded:
						return @"D:\";
					case SoftwarePlatform.Windows:
						return Environment.GetFolderPath( Environment.SpecialFolder.Personal );
					case SoftwarePlatform.MacOS:
						return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.UserProfile ), "Documents" );
					default:
						throw new InvalidOperationException( string.Format( "Unhandled application software platform ({0}).", ProcessUtil.SoftwarePlatform ) );
				}
			}
		}

		/// <summary>
		/// Property to determine where application data files should be stored.
		/// </summary>
		public static string ApplicationDataDir
		{
			get
			{
				// The option chooses between the per-user and all-users hidden areas. Visible
				// export data is not affected by this option.
				if ( Options.Options.ApplicationDataStoredPerUser )
				{
					return PerUserHiddenDataDir;
				}
				else
				{
					return CommonHiddenDataDir;
				}
			}
		}

		/// <summary>
		/// Returns the product folder name based on product structure.
		/// Throws for an unhandled product file structure.
		/// </summary>
		private static string ProductFolderName
		{
			get
			{
				// LiveTestHarness and BroadcastTestHarness have no case here, so selecting them
				// makes every product data path throw.
				switch ( AppProductFileStructure )
				{
					case ProductFileStructure.TempestLive:
						return @"L500";
					case ProductFileStructure.TempestBroadcast:
						return @"TempestBroadcast";
					case ProductFileStructure.DanteController:
						return @"NetworkIOController";
					case ProductFileStructure.NetworkIoUpdater:
						return @"NetworkIOUpdater";
					case ProductFileStructure.XlDeskFirmwareUpdater:
						return @"XLDeskFirmwareUpdater";
					case ProductFileStructure.Exercises:
						return @"Exercises";
					case ProductFileStructure.GroupSnoop:
						return @"GroupSnoop";
					case ProductFileStructure.DanteDotNetTest:
						return @"DanteDotNetTest";
					case ProductFileStructure.DanteUpdateTest:
						return @"DanteUpdateTest";
					case ProductFileStructure.ControlRoomCore:
						// ControlRoomCore uses the same name for both data and export folders.
						return @"PRIRORA360";
					default:
						throw new InvalidOperationException( string.Format( "Unhandled application product file structure ({0}).", AppProductFileStructure ) );
				}
			}
		}

		/// <summary>
		/// For viewing export files, etc.
		/// </summary>
		private static string ProductExportFolderName
		{
			get
			{
				// Export names differ from ProductFolderName for Live ("Live" against "L500") and
				// Broadcast ("SystemT" against "TempestBroadcast"). Both switches must be updated
				// together when a product is added.
				switch ( AppProductFileStructure )
				{
					case ProductFileStructure.TempestLive:
						return "Live";
					case ProductFileStructure.TempestBroadcast:
						return "SystemT";
					case ProductFileStructure.DanteController:
						return "NetworkIOController";
					case ProductFileStructure.NetworkIoUpdater:
						return "NetworkIOUpdater";
					case ProductFileStructure.XlDeskFirmwareUpdater:
						return "XLDeskFirmwareUpdater";
					case ProductFileStructure.Exercises:
						return "Exercises";
					case ProductFileStructure.GroupSnoop:
						return "GroupSnoop";
					case ProductFileStructure.DanteDotNetTest:
						return "DanteDotNetTest";
					case ProductFileStructure.DanteUpdateTest:
						return "DanteUpdateTest";
					case ProductFileStructure.ControlRoomCore:
						return "PRIRORA360";
					default:
						throw new InvalidOperationException( string.Format( "Unhandled application product file structure ({0}).", AppProductFileStructure ) );
				}
			}
		}


		/// <summary>
		/// Returns the common directory for PRIRORA products based on product structure.
		/// </summary>
		private static string ProductCommonDirName
		{
			get
			{
				// This is a relative path, for example "PRIRORA\L500" for TempestLive, which is
				// appended to a platform root.
				return Path.Combine( "PRIRORA", ProductFolderName );
			}
		}

		/// <summary>
		/// Property to determine where per-user hidden product data files should be stored.
		/// </summary>
		public static string ProductPerUserHiddenDataDir
		{
			get
			{
				// For example, on Windows with TempestLive this resolves to the
				// LocalApplicationData folder followed by PRIRORA\L500.
				return Path.Combine( PerUserHiddenDataDir, ProductCommonDirName );
			}
		}

		/// <summary>
		/// Property to determine where common hidden product data files should be stored.
		/// </summary>
		public static string ProductCommonHiddenDataDir
		{
			get
			{
				return Path.Combine( CommonHiddenDataDir, ProductCommonDirName );
			}
		}

		/// <summary>
		/// Property to determine where per-user visible product data files (export files, etc.) should be stored.
		/// </summary>
		public static string ProductPerUserVisibleDataDir
		{
			get
			{
				return Path.Combine( PerUserVisibleDataDir, ProductCommonDirName );
			}
		}

		/// <summary>
		/// Property to determine where common application data for a product should be stored.
		/// </summary>
		public static string ProductApplicationDataDir
		{
			get
			{
				return Path.Combine( ApplicationDataDir, ProductCommonDirName );
			}
		}

		/// <summary>
		/// Property to determine where export files can be found.
		/// </summary>
		public static string ProductExportRootDirName
		{
			get
			{
				// This gives a relative name only, for example "PRIRORA\SystemT" for
				// TempestBroadcast. Callers must combine it with a root themselves.
				return Path.Combine( "PRIRORA", ProductExportFolderName );
			}
		}

		/// <summary>
		/// Property to determine where the INI files for a product should be stored.
		/// </summary>
		public static string IniFileDir
		{
			get
			{
				// The INI, config and log folders all sit under ProductApplicationDataDir, so they
				// move between the per-user and common areas with ApplicationDataStoredPerUser.
				return Path.Combine( ProductApplicationDataDir, "IniFiles" );
			}
		}

		/// <summary>
		/// Property to determine where the config files for a product should be stored.
		/// </summary>
		public static string ConfigFileDir
		{
			get
			{
				return Path.Combine( ProductApplicationDataDir, "ConfigFiles" );
			}
		}

		/// <summary>
		/// Property to determine where the log files should be stored
		/// </summary>
		public static string BaseLogFileDir
		{
			get
			{
				return Path.Combine( ProductApplicationDataDir, "LogFiles" );
			}
		}

		/// <summary>
		/// Property to determine where the log files, for the currently running instance, should be written.
		/// </summary>
		public static string CurrentLogFileDir
		{
			get
			{
				// The current-run log folder is a fixed child named "CurrentRun" under the base
				// log folder.
				return Path.Combine( BaseLogFileDir, CurrentLogFileDirName );
			}
		}

		#endregion // public properties
	}
}
