/*
 * Tags a property as an assignable control tied to a GPI input parameter, handing its name and ID
 * to the base.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels.Annotations
{
    public class AssignableGpiInputControlAttribute : AssignableControlAttribute
    {
        public AssignableGpiInputControlAttribute(string controlName, GpiInputParameterId parameterId) : base(controlName, parameterId)
        {
        }
    }
}
