/*
 * Public attribute that ties a control name to a GpioOutputParameterId and adds nothing beyond the
 * base constructor.
 */
using PRIRORA.MixedFormatStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels.Annotations {
    public class AssignableGpioOutputControlAttribute : AssignableControlAttribute {
        public AssignableGpioOutputControlAttribute(string controlName, GpioOutputParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }
}
