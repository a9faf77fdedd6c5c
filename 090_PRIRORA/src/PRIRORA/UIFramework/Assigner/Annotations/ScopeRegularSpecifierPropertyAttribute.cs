using System;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    /// <summary>
    /// Marks the property whose value gives the regular of the scope a view model opens.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ScopeRegularSpecifierPropertyAttribute : Attribute
    {
    }
}
