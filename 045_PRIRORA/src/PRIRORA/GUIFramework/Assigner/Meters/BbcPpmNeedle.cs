namespace PRIRORA.GUIFramework.Assigner.Meters
{
    using MeterSlotsLib;

    /// <summary>
    /// A needle on the BBC PPM scale.
    /// </summary>
    public class BbcPpmNeedle : MeterNeedle
    {
        public BbcPpmNeedle()
        {
            ScaleType = MeterDisplayType.BbcPpm;
        }
    }
}
