/*
 * Sealed subclass that narrows AssignableControlAttribute to CompensatedAnalogueInputParameterId,
 * forwarding both constructor arguments unchanged to the base.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    internal sealed class FormHelper : AssignableControlAttribute
    {
        public FormHelper(string captionList, CompensatedAnalogueInputParameterId firstQuery) :
            base(captionList, firstQuery)
        { }
    }
}
