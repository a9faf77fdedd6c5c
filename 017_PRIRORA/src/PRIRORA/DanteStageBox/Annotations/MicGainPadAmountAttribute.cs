using PRIRORA.WelveZo;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// The mic pad's gain shift in decibels, the -20 the stage-box channel drivers hand to
    /// GainAdjustmentHandler.ConfigureChannelGainRangeModifiers; read as the derived PadAmount's
    /// only and default value.
    /// </summary>
    public sealed class MicGainPadAmountAttribute : IntegerSetAttribute
    {
        private const int PadAmountDecibels = -20;

        public MicGainPadAmountAttribute() : base(PadAmountDecibels)
        {
        }

        public override int? DefaultInt => PadAmountDecibels;
    }
}
