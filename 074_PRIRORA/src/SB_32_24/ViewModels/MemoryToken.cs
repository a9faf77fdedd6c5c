/*
 * Subclasses AssignableControlAttribute with one constructor typed to AnalogueOutputParameterId,
 * forwarding caption list and id unchanged to the base constructor.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.SB_32_24;
    using PRIRORA.UIFramework.Assigner.Annotations;

    internal class MemoryToken : AssignableControlAttribute
    {
        #region Конструктор

        public MemoryToken(string captionList, AnalogueOutputParameterId firstQuery) : base(captionList, firstQuery)
        { }

        #endregion
    }
}
