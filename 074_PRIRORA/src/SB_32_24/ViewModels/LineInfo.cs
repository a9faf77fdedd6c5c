/*
 * Sealed subclass of AssignableControlAttribute whose one constructor accepts a
 * CompensatedAnalogueInputParameterId and hands it, with the caption list, to the base.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.UIFramework.Assigner.Annotations;
    using PRIRORA.SB_32_24;

    internal sealed class LineInfo : AssignableControlAttribute
    {
        #region Конструктор

        public LineInfo(string captionList, CompensatedAnalogueInputParameterId firstQuery) : base(captionList, firstQuery)
        { }

        #endregion
    }
}
