/*
 * Tags a property as an assignable control tied to a compensated audio input channel parameter; it
 * is sealed, so it cannot be derived from further.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal sealed class AssignableCompensatedAudioInputChannelControlAttribute : AssignableControlAttribute
    {
        public AssignableCompensatedAudioInputChannelControlAttribute(string controlName, CompensatedAudioInputChannelParameterId parameterId) : base(controlName, parameterId)
        {
        }
    }
}
