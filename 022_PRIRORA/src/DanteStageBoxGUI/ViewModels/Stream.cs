/*
 * Restricts AssignableControlAttribute to CompensatedAudioInputChannelParameterId values: the
 * sealed class's constructor forwards keywords and id, always supplying null as the third base
 * argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal sealed class Stream : AssignableControlAttribute
    {
        public Stream
        (
            string currentKeywords,
            CompensatedAudioInputChannelParameterId activeUserData ) :
        base( currentKeywords, activeUserData, null )
        {
        }
    }
}
