/*
 * Subclasses AssignableControlAttribute with one constructor typed to AnalogueInputParameterId,
 * forwarding the caption list and that id unchanged to the base constructor.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.SB_32_24;
    using PRIRORA.UIFramework.Assigner.Annotations;

    internal class MemoryLoader : AssignableControlAttribute
    {
        #region Конструктор

        public MemoryLoader(string captionList, AnalogueInputParameterId firstQuery) : base(captionList, firstQuery)
        { }

        #endregion
    }
}
