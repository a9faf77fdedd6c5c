/*
 * Shows a device's manufacturer name as text. The name comes from the manufacturer and versions
 * status, read through the base query helper. On each refresh, a non-null name is sent to the
 * displays; a null result sends nothing, so the displays keep whatever they showed before. The
 * initial display value is empty text. The nested Factory builds one instance for each regularity
 * and index, named "DeviceManufacturer" with sub-index 0.
 */
using System.ComponentModel.Composition;
using DanteFacade.ConMon;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;
using PRIRORA.TempestDante.IODevice.GenericControl.Construction;
using PRIRORA.UtilsLib.Platform.Composition;
using TempestDante.IODevice.GenericControl;

namespace TempestDante.IODevice.GenericControl {
    /// <summary>
    /// The PRIRORA device manufacturer name
    /// </summary>
	internal sealed class DeviceManufacturerAssignerFunction : ManufacturerVersionsAssignerFunction {
        /// <summary>
        /// Initial value, an empty text
        /// </summary>
        private static readonly TextValueEventArgs childId = new TextValueEventArgs(string.Empty);
        /// <summary>
        /// Refreshes all the displays
        /// </summary>
        protected override void RefreshDisplays() {
            // The result is null or a name; for example, a status with ManufacturerName "X" sends
            // the text "X".
            string manufacturerName = GetManufacturerName();
            // An empty string is not null and is still sent; only null skips the update.
            if (manufacturerName != null)
                SendToDisplays(new TextValueEventArgs(manufacturerName));
        }

        /// <summary>
        /// The shared static empty-text value is passed to the base class as this function's
        /// starting display value.
        /// </summary>
        public DeviceManufacturerAssignerFunction(FunctionId functionId) : base(functionId, DisplayAs.DisplayAsString, childId) { }

        /// <summary>
        /// Gets the manufacturer name
        /// </summary>
        private string GetManufacturerName() => QueryManufacturerVersionsStatus(deviceManufacturerVersionsStatus => deviceManufacturerVersionsStatus.ManufacturerName);
        public class Factory : IBuildsDeviceControlComponent {

            /// <summary>
            /// Each Build call creates a new function whose identifier combines the fixed name with
            /// the given regularity and index.
            /// </summary>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index) => new DeviceManufacturerAssignerFunction(new FunctionId("DeviceManufacturer", regularity, index, 0));
        }
    }
}
