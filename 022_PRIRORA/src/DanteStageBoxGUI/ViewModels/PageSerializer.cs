/*
 * Attribute that pairs a caption with a compensated device parameter id, forwarding both to
 * AssignableControlAttribute with null as its third argument.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal sealed class PageSerializer : AssignableControlAttribute
    {
        public PageSerializer(string captionList, CompensatedDeviceParameterId firstQuery)
            : base(captionList, firstQuery, null)
        {
        }
    }
}
