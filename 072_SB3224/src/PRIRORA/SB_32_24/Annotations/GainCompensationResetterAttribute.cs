using System;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_32_24.Annotations
{
    /// <summary>
    /// Marks a reset macro: it sets the compensation point from the compensated gain less the null
    /// offset. Read by <see cref="Driver.Construction.ResetGainCompensationDeviceParameterFactory"/>.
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
