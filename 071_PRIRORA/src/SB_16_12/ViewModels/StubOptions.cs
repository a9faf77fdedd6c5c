/*
 * Narrows AssignableControlAttribute to AnalogueInputParameterId, passing the caption list and
 * first query unchanged to the base constructor.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    class StubOptions : AssignableControlAttribute
    {
        public StubOptions(string captionList, AnalogueInputParameterId firstQuery) :
            base(captionList, firstQuery) { }
    }
}
