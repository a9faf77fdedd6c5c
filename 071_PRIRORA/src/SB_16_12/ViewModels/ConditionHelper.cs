/*
 * Narrows AssignableControlAttribute to DanteModuleParameterId, passing the caption list and first
 * query unchanged to the base constructor.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    class ConditionHelper : AssignableControlAttribute
    {
        public ConditionHelper(string captionList, DanteModuleParameterId firstQuery) :
            base(captionList, firstQuery)
        { }
    }
}
