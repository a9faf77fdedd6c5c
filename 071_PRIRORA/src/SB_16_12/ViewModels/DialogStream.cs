/*
 * Narrows AssignableControlAttribute to AnalogueOutputParameterId, passing the caption list and
 * first query unchanged to the base constructor.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    class DialogStream : AssignableControlAttribute
    {
        public DialogStream(string captionList, AnalogueOutputParameterId firstQuery) :
            base(captionList, firstQuery) { }
    }
}
