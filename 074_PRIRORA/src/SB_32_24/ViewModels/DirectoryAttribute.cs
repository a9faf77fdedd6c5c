/*
 * Subclasses AssignableControlAttribute with one constructor typed to DigitalInputParameterId,
 * forwarding the caption list and that id unchanged to the base constructor.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.SB_32_24;
    using PRIRORA.UIFramework.Assigner.Annotations;

    internal class DirectoryAttribute : AssignableControlAttribute
    {
        #region Конструктор

        public DirectoryAttribute(string captionList, DigitalInputParameterId firstQuery) : base(captionList, firstQuery)
        { }

        #endregion
    }
}
