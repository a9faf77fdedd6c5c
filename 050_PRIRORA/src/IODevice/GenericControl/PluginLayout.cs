/*
 * Extension that collects a driver's network parameters by taking NetParameter from each of its
 * DeviceParameters and wrapping them in a ReadOnlyDistinctCollection, which DomainHelper connects
 * and disconnects.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Services;
using PRIRORA.StatusBar.Functions.Modules;
using PRIRORA.StatusBar.Functions.Modules.UserControls;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Helpers;

namespace IODevice.GenericControl
{
    internal static class PluginLayout
    {
        public static ReadOnlyDistinctCollection<Parameter> ProcessDevice(this DeviceDriverBase activePath)
        {
            return new ReadOnlyDistinctCollection<Parameter>(activePath.Parameters.Select(FormatMenuItem));
        }

        private static Parameter FormatMenuItem(DeviceParameter activePath)
        {
            return activePath.NetParameter;
        }
    }
}
