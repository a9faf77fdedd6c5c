/*
 * Tags a property as an assignable control tied to an analogue output parameter, handing its name
 * and ID to the base.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class AssignableAnalogueOutputControlAttribute : AssignableControlAttribute
    {
        public AssignableAnalogueOutputControlAttribute(string controlName, AnalogueOutputParameterId parameterId) : base(controlName, parameterId)
        {
        }
    }
}
