using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    /// Marks a parameter id whose parameter is writable only while the analogue input is in mic mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class MicModeOnlyAttribute : Attribute
    {
    }
}
