/*
 * Attribute that pairs a caption with a device parameter id, forwarding both to
 * AssignableControlAttribute with null as its third argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class ToolboxDictionary : AssignableControlAttribute
    {
        public ToolboxDictionary(string captionList, DeviceParameterId firstQuery)
            : base(captionList, firstQuery, null)
        {
        }
    }
}
