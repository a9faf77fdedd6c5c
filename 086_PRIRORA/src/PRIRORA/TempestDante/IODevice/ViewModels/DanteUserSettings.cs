using System.Collections.Generic;
using System.Windows;
using PRIRORA.UIFramework.Sorter;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// A serializable class which is used to access the user properties in the Userconfig file
    /// </summary>
    public sealed class DanteUserSettings : FileSerializableObject<DanteUserSettings>
    {
        /// <summary>
        /// creates an instance
        /// </summary>
        public DanteUserSettings()
        {
        }

        /// <summary>
        /// Gets or sets the main window sorter UI settings.
        /// </summary>
        public BaseSorterUserSettings BaseSorterUserSettings { get; set; }

        /// <summary>
        /// Gets or sets all created <see cref="DeviceType"/> hide/unhide properties.
        /// </summary>
        public Dictionary<DeviceType, bool> HideDeviceTypeCfg { get; set; }

        /// <summary>
        /// Gets or sets all created device ID's which are used to hide/unhide a device in the mainwindow view.
        /// </summary>
        public Dictionary<string, bool> HideDeviceInViewCfg { get; set; }

        /// <summary>
        /// Gets or sets the assignable property for the mainwindow mainwindowstare
        /// </summary>
        public WindowState MainWindowState { get; set; }

        /// <summary>
        /// Gets or sets the assignable property for the current mainwindow size specified in width and height
        /// </summary>
        public Size MainWindowSize { get; set; }

        /// <summary>
        /// Gets or sets the assignable property for the mainwindow top position
        /// </summary>
        public double MainWindowTop { get; set; }

        /// <summary>
        /// Gets or sets the assignable property for the mainwindow left position on the monitor layout
        /// with respect to the referential 0 position

        /// </summary>
        public double MainWindowLeft { get; set; }
    }
}
