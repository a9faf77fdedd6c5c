/*
 * Public attribute that ties a control name to a GpioOutputWithoutOwnershipParameterId, for
 * outputs built without ownership, and adds nothing else.
 */
using PRIRORA.MixedFormatStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels.Annotations {
    public class AssignableGpioOutputWithoutOwnershipControlAttribute : AssignableControlAttribute {
        public AssignableGpioOutputWithoutOwnershipControlAttribute(string controlName, GpioOutputWithoutOwnershipParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }
}
