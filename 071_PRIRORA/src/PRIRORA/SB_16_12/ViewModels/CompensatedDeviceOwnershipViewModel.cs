#region

using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using SB_16_12.ViewModels;

#endregion

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Compensated device Ownership view
    /// </summary>
    public sealed class CompensatedDeviceOwnershipViewModel :
        ContainerViewModel, IOwnership
    {
        #region Serializable

        /// <summary>
        /// Name of the device that owns a sub-set of channels in the parent device
        /// </summary>
        [CompensatedDeviceControl("OwnerName", CompensatedDeviceParameterId.OwnerAttribute)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        /// <summary>
        /// Requests change of channel ownership. Setting true/false may result in some or
        /// all subset of this devices channels being taken/freed or refused.
        /// </summary>
        [CompensatedDeviceControl("LocalOwnership", CompensatedDeviceParameterId.LocalOwnershipAttribute)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        # endregion


        /// <summary>
        /// Requests change of channel ownership.
        /// Reads a pair of state IDs on the Assigner
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", CompensatedDeviceParameterId.LocalOwnershipAttribute, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }


        /// <summary>
        /// All three controls are registered as children so they follow this container's lifetime
        /// and disposal.
        /// </summary>
        public CompensatedDeviceOwnershipViewModel()
        {
            this.AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }
    }
}
