/*
 * Tags a property as an assignable control tied to a compensated device parameter; it is sealed,
 * so it cannot be derived from further.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal sealed class AssignableCompensatedDeviceControlAttribute : AssignableControlAttribute
    {
        public AssignableCompensatedDeviceControlAttribute(string controlName, CompensatedDeviceParameterId parameterId) : base(controlName, parameterId)
        {
        }
    }
}
