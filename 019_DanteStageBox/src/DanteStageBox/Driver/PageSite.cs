/*
 * Registers a SHOWdevices console command that prints every device held by DevicesHost, one per
 * line, in each device's string form.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.IODevice;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// ShowAll command
    /// </summary>
    [Export(typeof(ICommand))]
    class PageSite : ICommand
    {
        #region Constants
        public const string Name       = "SHOWdevices";
        public const string HelpString = "Shows all stage boxes.";
        #endregion

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(new Cmd(Name, HelpString, OnShowDevices));
        }

        void OnShowDevices(UserArgumentValues args)
        {
            // The explicit DeviceDriverBase loop variable casts each hosted item, so an item of
            // another type would throw InvalidCastException.
            foreach (DeviceDriverBase device in PRIRORA.TempestDante.IODevice.DevicesHost.Instance.HostedDevices)
                Console.WriteLine(device);
        }
    }
}
