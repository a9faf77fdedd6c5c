using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    /// Marks the parameter id that provides the analogue input mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ProvidesAnalogueInputModeAttribute : Attribute
    {
    }
}
