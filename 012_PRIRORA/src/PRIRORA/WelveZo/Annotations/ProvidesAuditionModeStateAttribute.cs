using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    /// Marks the parameter id that provides the audition mode state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ProvidesAuditionModeStateAttribute : Attribute
    {
    }
}
