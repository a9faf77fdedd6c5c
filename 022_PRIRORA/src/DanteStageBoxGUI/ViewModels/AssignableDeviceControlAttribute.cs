/*
 * Tags a property as an assignable control tied to a device parameter, handing its name and ID to
 * the base.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class AssignableDeviceControlAttribute : AssignableControlAttribute
    {
        public AssignableDeviceControlAttribute(string controlName, DeviceParameterId parameterId) : base(controlName, parameterId)
        {
        }
    }
}
