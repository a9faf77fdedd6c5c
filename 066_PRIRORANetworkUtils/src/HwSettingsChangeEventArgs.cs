/*
 * Carries one HwSettings value to event handlers; the empty constructor leaves NewHwSettings at
 * its default until the sender sets it.
 */
using System;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Event data carrying changed hardware settings.
    /// </summary>
    public class HwSettingsChangeEventArgs : EventArgs
    {
        private HwSettings _hwSettings;

        public HwSettingsChangeEventArgs()
        {
        }

        public HwSettings NewHwSettings
        {
            get { return _hwSettings; }
            set { _hwSettings = value; }
        }
    }
}
