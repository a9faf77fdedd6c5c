/*
 * Narrows AssignableControlAttribute to DigitalInputParameterId, passing the caption list and
 * first query unchanged to the base constructor.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    class PageAttribute : AssignableControlAttribute
    {
        public PageAttribute(string captionList, DigitalInputParameterId firstQuery)
            : base(captionList, firstQuery) { }
    }
}
