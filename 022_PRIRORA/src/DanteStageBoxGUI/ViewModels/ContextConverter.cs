/*
 * Narrows AssignableControlAttribute to a constructor that accepts only a
 * CompensatedDeviceParameterId, passing keywords and that id to the base with null as its third
 * argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal sealed class ContextConverter : AssignableControlAttribute
    {
        public ContextConverter
        (
            string currentKeywords,
            CompensatedDeviceParameterId activeUserData ) :
        base( currentKeywords, activeUserData, null )
        {
        }
    }
}
