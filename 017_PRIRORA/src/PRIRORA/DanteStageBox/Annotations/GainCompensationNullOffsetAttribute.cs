using System;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// Gives a compensating trim its default null offset.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class GainCompensationNullOffsetAttribute : Attribute, ISpecifiesGainCompensationNullOffset
    {
        public GainCompensationNullOffsetAttribute(float defaultNullOffset)
        {
            DefaultNullOffset = defaultNullOffset;
        }

        public float DefaultNullOffset { get; }
    }
}
