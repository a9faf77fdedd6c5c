using System;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// Marks a reset macro: it sets the compensation point from the compensated gain less the null
    /// offset.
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
