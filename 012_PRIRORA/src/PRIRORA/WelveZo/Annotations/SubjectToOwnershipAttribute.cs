using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    /// Marks a parameter id whose parameter can only be set by the owner of its domain.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SubjectToOwnershipAttribute : Attribute
    {
    }
}
