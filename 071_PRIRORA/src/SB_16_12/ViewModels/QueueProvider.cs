/*
 * Narrows AssignableControlAttribute to ChannelSwitchInputParameterId, passing the caption list
 * and first query unchanged to the base constructor.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    class QueueProvider : AssignableControlAttribute
    {
        public QueueProvider(string captionList, ChannelSwitchInputParameterId firstQuery) :
            base(captionList, firstQuery) { }
    }
}
