/*
 * Attribute that pairs a caption with an analogue input parameter id, forwarding both to
 * AssignableControlAttribute with null as its third argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class IconOptions : AssignableControlAttribute
    {
        public IconOptions(string captionList, AnalogueInputParameterId firstQuery)
            : base(captionList, firstQuery, null)
        {
        }
    }
}
