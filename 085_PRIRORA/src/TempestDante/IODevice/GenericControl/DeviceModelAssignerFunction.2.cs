/*
 * Shows a device's model name as text. The name is read through the base manufacturer and versions
 * query. On each refresh, a non-null name is sent to the displays; a null result sends nothing, so
 * the displays keep their previous text. Displays start with empty text. The nested Factory builds
 * one instance for each regularity and index, named "DeviceModel" with sub-index 0.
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
    /// The PRIRORA device model name
    /// </summary>
	internal sealed class DeviceModelAssignerFunction : ManufacturerVersionsAssignerFunction {
        /// <summary>
        /// Initial value, an empty text
        /// </summary>
        private static readonly TextValueEventArgs childId = new TextValueEventArgs(string.Empty);
        /// <summary>
        /// Refreshes all the displays
        /// </summary>
        protected override void RefreshDisplays() {
            // The query selects ModelName from the status; for example, a status whose ModelName
            // is "M" sends the text "M".
            string modelName = GetModelName();
            // An empty model name is still sent; only null leaves the displays unchanged.
            if (modelName != null)
                SendToDisplays(new TextValueEventArgs(modelName));
        }

        /// <summary>
        /// The static empty-text value is passed to the base class as the starting display value.
        /// </summary>
        public DeviceModelAssignerFunction(FunctionId functionId) : base(functionId, DisplayAs.DisplayAsString, childId) { }

        /// <summary>
        /// Gets the model name
        /// </summary>
        private string GetModelName() => QueryManufacturerVersionsStatus(deviceManufacturerVersionsStatus => deviceManufacturerVersionsStatus.ModelName);
        public class Factory : IBuildsDeviceControlComponent {

            /// <summary>
            /// Each Build call creates a new function identified by "DeviceModel", the given
            /// regularity and index, and sub-index 0.
            /// </summary>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index) => new DeviceModelAssignerFunction(new FunctionId("DeviceModel", regularity, index, 0));
        }
    }
}
