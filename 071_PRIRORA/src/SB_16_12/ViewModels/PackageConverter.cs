/*
 * Sealed subclass that narrows AssignableControlAttribute to CompensatedDeviceParameterId,
 * forwarding the caption list and first query unchanged to the base.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    internal sealed class PackageConverter : AssignableControlAttribute
    {
        public PackageConverter(string captionList, CompensatedDeviceParameterId firstQuery) :
            base(captionList, firstQuery)
        {
        }
    }
}
