/*
 * Attribute that pairs a caption with an analogue output parameter id, forwarding both to
 * AssignableControlAttribute with null as its third argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class MethodTable : AssignableControlAttribute
    {
        public MethodTable(string captionList, AnalogueOutputParameterId firstQuery)
            : base(captionList, firstQuery, null)
        {
        }
    }
}
