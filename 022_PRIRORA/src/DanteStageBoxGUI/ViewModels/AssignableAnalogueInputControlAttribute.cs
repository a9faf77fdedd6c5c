/*
 * Tags a property as an assignable control tied to an analogue input parameter, handing its name
 * and ID to the base.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class AssignableAnalogueInputControlAttribute : AssignableControlAttribute
    {
        public AssignableAnalogueInputControlAttribute(string controlName, AnalogueInputParameterId parameterId) : base(controlName, parameterId)
        {
        }
    }
}
