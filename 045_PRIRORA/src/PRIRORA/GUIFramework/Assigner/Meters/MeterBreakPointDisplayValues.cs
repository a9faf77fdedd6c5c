/*
 * Turns the warning (-9 dB) and caution (-18 dB) break points into display positions for a meter.
 * GetBreakPointHeights passes each dB value through MeterTableScale.GetMeterFill to get a fill
 * fraction, then returns its distance from the top of a bar of the given height.
 * GetSectionBreakPoints returns the raw fractions instead, using 0.0 for a disabled point. The two
 * structs are immutable carriers for these results. The getters in the stubbed region return fixed
 * constants, so neither break point is ever disabled.
 */
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Pixel offsets measured down from the top of the bar, plus the disabled state of each break
    /// point.
    /// </summary>
    public struct BreakPointHeightInfo
    {
        public readonly double WarningBpHeight;
        public readonly double CautionBpHeight;
        public readonly bool WarningBpDisabled;
        public readonly bool CautionBpDisabled;

        public BreakPointHeightInfo(double warningHeight, double cautionHeight,
                                    bool warningDisabled, bool cautionDisabled)
        {
            WarningBpHeight = warningHeight;
            CautionBpHeight = cautionHeight;
            WarningBpDisabled = warningDisabled;
            CautionBpDisabled = cautionDisabled;
        }
    }

    /// <summary>
    /// Fill fractions as returned by GetMeterFill, not pixel values.
    /// </summary>
    public struct SectionBreakPoints
    {
        public readonly double WarningPoint;
        public readonly double CautionPoint;
        public readonly bool WarningPointDisabled;
        public readonly bool CautionPointDisabled;

        public SectionBreakPoints(double warningPoint, double cautionPoint,
                                  bool warningDisabled, bool cautionDisabled)
        {
            WarningPoint = warningPoint;
            CautionPoint = cautionPoint;
            WarningPointDisabled = warningDisabled;
            CautionPointDisabled = cautionDisabled;
        }
    }

    public static class MeterBreakPointDisplayValues
    {
        const double WarningBreakPointDb = -9; // configured value for warning break point dB loudness
        const double CautionBreakPointDb = -18; // configured value for caution break point dB loudness


        public static BreakPointHeightInfo GetBreakPointHeights(double maxDisplayHeight,
                                                                MeterDisplayType displayType)
        {
            var warningBp = GetWarningBreakPointDbValue();
            var cautionBp = GetCautionBreakPointDbValue();

            // Height is measured from the top. For example, a 200-pixel bar with a fill of 0.75
            // puts the mark at 200 - 150 = 50.
            var warningBpHeight = maxDisplayHeight -
                                  maxDisplayHeight*MeterTableScale.GetMeterFill(warningBp, displayType);
            var cautionBpHeight = maxDisplayHeight -
                                  maxDisplayHeight*MeterTableScale.GetMeterFill(cautionBp, displayType);

            // Unlike GetSectionBreakPoints, heights are computed even for a disabled point, so
            // callers must check the flags.
            return new BreakPointHeightInfo(warningBpHeight, cautionBpHeight, GetIsWarningBreakPointDisabled(),
                                            GetIsCautionBreakPointDisabled());
        }

        public static SectionBreakPoints GetSectionBreakPoints(MeterDisplayType displayType)
        {
            var warningBpDisabled = GetIsWarningBreakPointDisabled();
            var cautionBpDisabled = GetIsCautionBreakPointDisabled();

            var configWarningValue = GetWarningBreakPointDbValue();
            var configCautionValue = GetCautionBreakPointDbValue();

            // A disabled point is reported as 0.0 in place of its fill fraction.
            var warningBp = warningBpDisabled ? 0.0 : MeterTableScale.GetMeterFill(configWarningValue, displayType);
            var cautionBp = cautionBpDisabled ? 0.0 : MeterTableScale.GetMeterFill(configCautionValue, displayType);

            return new SectionBreakPoints(warningBp, cautionBp, warningBpDisabled, cautionBpDisabled);
        }

        #region Stubbed methods
        public static double GetWarningBreakPointDbValue() { return WarningBreakPointDb; }

        public static double GetCautionBreakPointDbValue() { return CautionBreakPointDb; }

        public static bool GetIsWarningBreakPointDisabled() { return false; }

        public static bool GetIsCautionBreakPointDisabled() { return false; }
        #endregion
    }
}
