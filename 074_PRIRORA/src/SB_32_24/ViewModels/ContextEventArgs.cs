/*
 * Subclasses AssignableControlAttribute with one constructor typed to DigitalOutputParameterId,
 * forwarding the caption list and that id unchanged to the base constructor.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.SB_32_24;
    using PRIRORA.UIFramework.Assigner.Annotations;

    internal class ContextEventArgs : AssignableControlAttribute
    {
        #region Конструктор

        public ContextEventArgs(string captionList, DigitalOutputParameterId firstQuery) : base(captionList, firstQuery)
        { }

        #endregion
    }
}
