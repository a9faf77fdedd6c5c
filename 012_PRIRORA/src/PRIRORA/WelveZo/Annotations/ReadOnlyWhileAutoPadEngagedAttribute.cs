using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    /// Marks a parameter id whose parameter is read-only while the auto pad is engaged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ReadOnlyWhileAutoPadEngagedAttribute : Attribute
    {
    }
}
