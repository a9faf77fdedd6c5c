/*
 * Restricts AssignableControlAttribute to AnalogueOutputParameterId values: the constructor
 * forwards keywords and id to the base, always supplying null as the third base argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class ReferenceResolver : AssignableControlAttribute
    {
        public ReferenceResolver
        (
            string currentKeywords,
            AnalogueOutputParameterId activeUserData ) :
        base( currentKeywords, activeUserData, null )
        {
        }
    }
}
