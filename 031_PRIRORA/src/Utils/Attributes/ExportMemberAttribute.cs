using System;

namespace Utils.Attributes
{
    /// <summary>
    /// Marks a member of an <see cref="ExportAttribute"/> type as offered to other components.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, Inherited = false)]
    public sealed class ExportMemberAttribute : Attribute
    {
    }
}
