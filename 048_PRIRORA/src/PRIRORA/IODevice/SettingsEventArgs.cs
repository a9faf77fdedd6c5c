/*
 * Mutable event arguments that locate a settings object by device index and settings index. Every
 * property has a public setter, and Settings is an untyped object that handlers must cast.
 */
using System;

namespace PRIRORA.IODevice
{
    public class SettingsEventArgs : EventArgs
    {
        private int deviceIndex;

        private object settings;

        private int settingsIndex;

        public int DeviceIndex
        {
            get { return deviceIndex; }
            set { deviceIndex = value; }
        }

        public object Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public int SettingsIndex
        {
            get { return settingsIndex; }
            set { settingsIndex = value; }
        }
    }
}
