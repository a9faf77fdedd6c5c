/*
 * Restricts AssignableControlAttribute to DeviceParameterId values: the constructor forwards
 * keywords and id to the base, always supplying null as the third base argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class OutlineFactory : AssignableControlAttribute
    {
        public OutlineFactory
        (
            string currentKeywords,
            DeviceParameterId activeUserData ) :
        base( currentKeywords, activeUserData, null )
        {
        }
    }
}
