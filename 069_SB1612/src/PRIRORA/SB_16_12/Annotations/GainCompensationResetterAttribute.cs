using System;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_16_12.Annotations
{
    /// <summary>
    /// Names the compensated gain and the compensation point that a gain compensation reset
    /// parameter acts on, and the null offset it resets to (read by ResetGainCompensationDeviceParameterFactory).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class GainCompensationResetterAttribute : Attribute, ISpecifiesGainCompensationConfiguration<AnalogueInputParameterId>
    {
        public GainCompensationResetterAttribute(AnalogueInputParameterId compensatedGainParameterId, AnalogueInputParameterId compensationPointParameterId, float defaultNullOffset)
        {
            CompensatedGainParameterId = compensatedGainParameterId;
            CompensationPointParameterId = compensationPointParameterId;
            DefaultNullOffset = defaultNullOffset;
        }

        public AnalogueInputParameterId CompensatedGainParameterId { get; }

        public AnalogueInputParameterId CompensationPointParameterId { get; }

        public float DefaultNullOffset { get; }
    }
}
