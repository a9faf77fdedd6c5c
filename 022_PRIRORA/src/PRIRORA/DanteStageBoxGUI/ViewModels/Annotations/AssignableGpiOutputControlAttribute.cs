/*
 * Tags a property as an assignable control tied to a GPI output parameter, handing its name and ID
 * to the base.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels.Annotations
{
    public class AssignableGpiOutputControlAttribute : AssignableControlAttribute
    {
        public AssignableGpiOutputControlAttribute(string controlName, GpiOutputParameterId parameterId) : base(controlName, parameterId)
        {
        }
    }
}
