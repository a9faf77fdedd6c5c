/*
 * Restricts AssignableControlAttribute to AnalogueInputParameterId values: the constructor
 * forwards keywords and id to the base, always supplying null as the third base argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class NetworkScope : AssignableControlAttribute
    {
        public NetworkScope
        (
            string currentKeywords,
            AnalogueInputParameterId activeUserData ) :
        base( currentKeywords, activeUserData, null )
        {
        }
    }
}
