/*
 * Exposes device-level ownership as three child controls created in the constructor: a label for
 * the owner name, an enum control for the local ownership state and an LED switch. The label and
 * the enum control bind through the device-specific attribute. The switch binds through the
 * generic AssignableControl attribute to the same LocalOwnership parameter, with a ".Switch"
 * suffix.
 */
using System.ComponentModel;
using DanteStageBoxGUI.ViewModels;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.
                                        DanteStageBox;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using
                                        PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public sealed class CompensatedDeviceOwnershipViewModel : ContainerViewModel, IOwnership, INotifyPropertyChanged
        {
            public CompensatedDeviceOwnershipViewModel()
            {
                AddChildren(OwnerName = new LabelDisplayViewModel(), 
                    LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                    LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
            }

            [AssignableCompensatedDeviceControl(nameof(OwnerName), CompensatedDeviceParameterId.OwnerName)]
            public LabelDisplayViewModel OwnerName { get; private set; }

            [AssignableCompensatedDeviceControl(nameof(LocalOwnership), CompensatedDeviceParameterId.LocalOwnership)]
            public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

            /// <summary>
            /// Shares CompensatedDeviceParameterId.LocalOwnership with the enum control above, so a
            /// change to that id affects both bindings.
            /// </summary>
            [AssignableControl(nameof(LocalOwnershipSwitch), CompensatedDeviceParameterId.LocalOwnership, ".Switch")]
            public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
        }
}
