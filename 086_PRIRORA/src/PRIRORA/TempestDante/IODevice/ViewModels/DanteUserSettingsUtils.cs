using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Sorter;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Holds some static methods to retrieve UI Settings as defined in the DanteUserSettings type.
    /// </summary>
    public sealed class DanteUserSettingsUtils : BaseSorterUtils
    {
        ///<summary>The min. height of the main window</summary>
        public const double MainWindowMinHeight = 768;
        ///<summary>The min. width of the main window</summary>
        public const double MainWindowMinWidth = 1305;
        ///<summary>The default left corner location of the main window</summary>
        public const double MainWindowDefaultLeft = 100;
        ///<summary>The default top corner location of the main window</summary>
        public const double MainWindowDefaultTop = 100;
        ///<summary>The default WindowState of the main window</summary>
        public const WindowState MainWindowDefaultState = WindowState.Normal;

        /// <summary>
        /// TraceALL object for the DanteUserSettingsUtils instance
        /// </summary>
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("DanteUserSettingsUtils");

        private readonly DanteUserSettings _userSettings;
        private readonly DanteUserSettingsFileManager _danteFileManager = DanteUserSettingsFileManager.Instance;

        private DanteUserSettingsUtils()
        {
            // A read failure is only logged; the code below then treats the settings as missing
            // and builds defaults.
            try
            {
                //try to load the config file
                _userSettings = _danteFileManager.ReadFromConfigFile();
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(TraceEventType.Warning, 0, "DanteUserSettingsUtils: Failed to read from config file with {0}", ex);
            }

            // Null covers both a missing file and a read that threw, since the field is left
            // unassigned in that case.
            if (_userSettings == null)
            {
                //if no existing configfile create new
                _userSettings = new DanteUserSettings
                {
                    BaseSorterUserSettings = new BaseSorterUserSettings(),
                    HideDeviceTypeCfg = new Dictionary<DeviceType, bool>(),
                    HideDeviceInViewCfg = new Dictionary<string, bool>(),
                    MainWindowState = WindowState.Normal,
                    MainWindowSize = new Size(MainWindowMinWidth, MainWindowMinHeight),
                    MainWindowLeft = MainWindowDefaultLeft,
                    MainWindowTop = MainWindowDefaultTop

                };
            }
            else
            {
                //if existing configfile take it and add collections and files if they dont exist
                if (_userSettings.HideDeviceInViewCfg == null)
                    _userSettings.HideDeviceInViewCfg = new Dictionary<string, bool>();
                // A file written before these entries existed can deserialize them as null; each
                // one is filled so later calls can use the dictionaries without null checks.
                if (_userSettings.HideDeviceTypeCfg == null)
                    _userSettings.HideDeviceTypeCfg = new Dictionary<DeviceType, bool>();
                if (_userSettings.BaseSorterUserSettings == null)
                    _userSettings.BaseSorterUserSettings = new BaseSorterUserSettings();
            }

            // The base sorter logic shares the same settings object, so sorter changes are written
            // out with the rest.
            BaseSorterUserSettings = _userSettings.BaseSorterUserSettings; 
        }

        /// <summary>
        /// Instance of the Utils Type
        /// </summary>
        private static readonly DanteUserSettingsUtils _instance = new DanteUserSettingsUtils();

        /// <summary>
        /// Gets the configured the device type hide dictionary
        /// </summary>
        public Dictionary<DeviceType, bool> HideDeviceTypeCfg
        {
            get { return _userSettings.HideDeviceTypeCfg; }
        }

        /// <summary>
        /// Gets the configured device ID dictionary which contains device ids and whether they need to be hidden
        /// </summary>
        public Dictionary<string, bool> HideDeviceInViewCfg
        {
            get { return _userSettings.HideDeviceInViewCfg; }
        }

        /// <summary>
        /// Gets the configured MainWindowState setting.
        /// </summary>
        public WindowState MainWindowState
        {
            get { return _userSettings.MainWindowState; }
        }

        /// <summary>
        /// Gets the configured MainWindowSize setting.
        /// </summary>
        public Size MainWindowSize
        {
            get { return _userSettings.MainWindowSize; }
        }

        /// <summary>
        /// Gets the configured MainWindowTop setting.
        /// </summary>
        public double MainWindowTop
        {
            get { return _userSettings.MainWindowTop; }
        }

        /// <summary>
        /// Gets the configured MainWindowLeft setting.
        /// </summary>
        public double MainWindowLeft
        {
            get { return _userSettings.MainWindowLeft; }
        }

        /// <summary>
        /// Gets the single instance of the <see cref="DanteUserSettingsUtils"/>.
        /// </summary>
        public static DanteUserSettingsUtils Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Writes the configured dante usersettings to the configfile
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="newUserSettings"></param>
        /// <returns></returns>
        public bool WriteDanteDeviceUserSettingsToConfigurationFile(string filePath = null, DanteUserSettings newUserSettings=null)
        {
            // When no settings are passed, the in-memory settings edited by the setters are saved;
            // the filePath argument is not used.
            DanteUserSettings userSettings = newUserSettings ?? _userSettings;
            return _danteFileManager.WriteToConfigFile(userSettings);
        }

        /// <summary>
        /// Modifies the configured DeviceHideInViewDictionary for the specified device ID
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="isDeviceHidden"></param>
        public void SetHideInViewUserProperty(string deviceId, bool isDeviceHidden)
        {
            // Adds the device on first use and overwrites it afterwards, so a repeated call never
            // throws on a duplicate key.
            if (!_userSettings.HideDeviceInViewCfg.ContainsKey(deviceId))
            {
                _userSettings.HideDeviceInViewCfg.Add(deviceId, isDeviceHidden);
            }
            else
            {
                _userSettings.HideDeviceInViewCfg[deviceId] = isDeviceHidden;
            }
        }

        /// <summary>
        /// Removes the configured DeviceHideInViewDictionary for the specified device ID
        /// </summary>
        /// <param name="deviceId"></param>
        public void RemoveHideInViewUserProperty(string deviceId)
        {
            // Removing a device ID that is not present does nothing.
            _userSettings.HideDeviceInViewCfg.Remove(deviceId);
        }

        /// <summary>
        /// Modifies the configured DeviceHideTypeDictionary for the specified device type
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="property"></param>
        public void SetHideDeviceTypeUserProperty(DeviceType deviceType, bool property)
        {
            // Same add-or-overwrite rule as for device IDs, keyed by device type.
            if (!_userSettings.HideDeviceTypeCfg.ContainsKey(deviceType))
            {
                _userSettings.HideDeviceTypeCfg.Add(deviceType, property);
            }
            else
            {
                _userSettings.HideDeviceTypeCfg[deviceType] = property;
            }
        }

        /// <summary>
        /// Sets the config MainwindowSize setting
        /// </summary>
        /// <param name="windowSize"></param>
        public void SetMainWindowSizeProperty(Size windowSize)
        {
            // Window setters only change memory; nothing is persisted until
            // WriteDanteDeviceUserSettingsToConfigurationFile is called.
            _userSettings.MainWindowSize = windowSize;
        }

        /// <summary>
        /// Sets the config MainwindowLeft and MainwindowTop setting
        /// </summary>
        /// <param name="mainWindowTop"></param>
        /// <param name="mainWindowLeft"></param>
        public void SetMainWindowLocationProperties(double mainWindowTop, double mainWindowLeft)
        {
            // The argument order is top then left, the reverse of the usual left, top order.
            _userSettings.MainWindowTop = mainWindowTop;
            _userSettings.MainWindowLeft = mainWindowLeft;
        }

        /// <summary>
        /// Sets the config mainwindowstate setting.
        /// </summary>
        /// <param name="windowstate"></param>
        public void SetMainWindowStateProperty(WindowState windowstate)
        {
            _userSettings.MainWindowState = windowstate;
        }
    }
}
