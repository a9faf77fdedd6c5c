using System;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// Marks the operating level parameter. The set of levels stands nowhere in this code base, so it gives no IntegerSet.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class OperatingLevelsAttribute : Attribute
    {
    }
}
