/*
 * Public attribute that ties a control name to a GpioInputParameterId and adds nothing beyond the
 * base constructor.
 */
using PRIRORA.MixedFormatStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels.Annotations {
    public class AssignableGpioInputControlAttribute : AssignableControlAttribute {
        public AssignableGpioInputControlAttribute(string controlName, GpioInputParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }
}
