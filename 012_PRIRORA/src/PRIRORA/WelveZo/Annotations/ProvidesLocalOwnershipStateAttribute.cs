using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    /// Marks the parameter id that provides the local ownership state of its domain.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ProvidesLocalOwnershipStateAttribute : Attribute
    {
    }
}
