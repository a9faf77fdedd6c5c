using System;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    /// <summary>
    /// Marks the property (e.g. a channel number) whose value gives the index of the scope a view
    /// model opens.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ScopeIndexSpecifierPropertyAttribute : Attribute
    {
    }
}
