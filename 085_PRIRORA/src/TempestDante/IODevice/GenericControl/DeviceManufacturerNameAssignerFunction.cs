using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using DanteFacade.ConMon;
using PRIRORA.IODevice.GenericControl;
using PRIRORA;

namespace TempestDante.IODevice.GenericControl
{
    /// <summary>
    ///     Returns the manufacturer name on the Dante network.
    /// </summary>
    internal sealed class DeviceManufacturerNameAssignerFunction : TreeNodeLayout
    {
        public DeviceManufacturerNameAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.Text, emptyText)
        {
        }

        /// <summary>
        /// One shared empty value serves as the initial display text for every instance.
        /// </summary>
        private static readonly TextValueEventArgs emptyText = new TextValueEventArgs(string.Empty);

        protected override void RefreshDisplays()
        {
            string str = GetManufacturerName();

            // A null name sends nothing, so the displays keep their last text instead of being
            // cleared.
            if (str != null)
            {
                SendToDisplays(new TextValueEventArgs(str));
            }
        }

        /// <summary>
        ///     Checks the status of the device iterant.
        /// </summary>
        private string GetManufacturerName()
        {
            return DisconnectAddin<string>(status => status.ManufacturerName);
        }

        /// <summary>
        /// Returns an instance of device manufacturer name class.
        /// </summary>
        public class Builder : IBuildsDeviceControlComponent
        {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                // The last part of the id is always 0, so regularity and index alone tell these
                // functions apart.
                return new DeviceManufacturerNameAssignerFunction(new FunctionId("DeviceManufacturer", regularity, index, 0));
            }
        }
    }
}
