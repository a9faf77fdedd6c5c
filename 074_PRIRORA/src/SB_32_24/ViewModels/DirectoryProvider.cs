/*
 * Subclasses AssignableControlAttribute with one constructor typed to DeviceParameterId,
 * forwarding the caption list and that id unchanged to the base constructor.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.SB_32_24;
    using PRIRORA.UIFramework.Assigner.Annotations;

    internal class DirectoryProvider : AssignableControlAttribute
    {
        #region Конструктор

        public DirectoryProvider(string captionList, DeviceParameterId firstQuery) : base(captionList, firstQuery)
        { }

        #endregion
    }
}
