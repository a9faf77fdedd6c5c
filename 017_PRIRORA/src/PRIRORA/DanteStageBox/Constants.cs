/*
 * Holds display titles and default device names for the sixteen-input and eight in/out stage
 * boxes, each in uncompensated and compensated forms.
 */
namespace PRIRORA.DanteStageBox
{
    public static class Constants
    {
        public const string SixteenInStageBoxTitle = "16 In Dante Stage Box";
        /// <summary>
        /// The uncompensated titles alias the plain titles, so changing a plain title changes both.
        /// Only the compensated titles add a suffix.
        /// </summary>
        public const string UncompensatedSixteenInStageBoxTitle = SixteenInStageBoxTitle;
        public const string CompensatedSixteenInStageBoxTitle = "16 In Dante Stage Box (Compensated)";

        public const string EightInOutStageBoxTitle = "8 I/O Dante Stage Box";
        public const string UncompensatedEightInOutStageBoxTitle = EightInOutStageBoxTitle;
        public const string CompensatedEightInOutStageBoxTitle = "8 I/O Dante Stage Box (Compensated)";


        /// <summary>
        /// Each compensated default name is its uncompensated name with -Comp appended.
        /// </summary>
        public const string UncompensatedEightInOutStageBoxDefaultName = "PRIRORA-NetIO-SBi8o8";
        public const string CompensatedEightInOutStageBoxDefaultName = "PRIRORA-NetIO-SBi8o8-Comp";

        public const string UncompensatedSixteenInStageBoxDefaultName = "PRIRORA-NetIO-SBi16";
        public const string CompensatedSixteenInStageBoxDefaultName = "PRIRORA-NetIO-SBi16-Comp";
    }
}
