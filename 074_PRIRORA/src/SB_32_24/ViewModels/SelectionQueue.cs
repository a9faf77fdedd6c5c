/*
 * Sealed subclass of AssignableControlAttribute whose constructor accepts only a
 * CompensatedDeviceParameterId, passing it and the caption list to base.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.SB_32_24;
    using PRIRORA.UIFramework.Assigner.Annotations;

    internal sealed class SelectionQueue : AssignableControlAttribute
    {
        public SelectionQueue(string captionList, CompensatedDeviceParameterId firstQuery) : base(captionList, firstQuery)
        { }
    }
}
