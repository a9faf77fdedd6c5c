/*
 * Narrows AssignableControlAttribute to DigitalOutputParameterId, passing the caption list and
 * first query unchanged to the base constructor.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    class ComponentStack : AssignableControlAttribute
    {
        public ComponentStack(string captionList, DigitalOutputParameterId firstQuery) :
            base(captionList, firstQuery) { }
    }
}
