using System;

namespace Utils.Attributes
{
    /// <summary>
    /// Marks a type whose members marked <see cref="ExportMemberAttribute"/> are offered to other
    /// components (as 003's GroupBuilder does for its shared function ids). Not MEF's Export.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = false)]
    public sealed class ExportAttribute : Attribute
    {
    }
}
