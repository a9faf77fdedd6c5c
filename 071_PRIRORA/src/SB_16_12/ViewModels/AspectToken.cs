/*
 * Narrows AssignableControlAttribute to DeviceParameterId, passing the caption list and first
 * query unchanged to the base constructor.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    class AspectToken : AssignableControlAttribute
    {
        public AspectToken(string captionList, DeviceParameterId firstQuery) :
            base(captionList, firstQuery)
        { }
    }
}
