/*
 * Attribute that pairs a caption with a compensated audio input channel parameter id, forwarding
 * both to AssignableControlAttribute with null as its third argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal sealed class ContextStream : AssignableControlAttribute
    {
        public ContextStream(string captionList, CompensatedAudioInputChannelParameterId firstQuery)
            : base(captionList, firstQuery, null)
        {
        }
    }
}
