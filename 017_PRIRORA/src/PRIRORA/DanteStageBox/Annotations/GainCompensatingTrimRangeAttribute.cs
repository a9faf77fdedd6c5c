using System;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// Marks a compensating trim's range. Its limits stand nowhere in this code base, so it builds no DecibelRange.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class GainCompensatingTrimRangeAttribute : Attribute
    {
    }
}
