using System;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    /// <summary>
    /// Marks a view-model property that holds an assignable sub-component (another view model with
    /// its own assignable controls) and gives the name under which it is assigned.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class AssignableComponentAttribute : Attribute
    {
        public AssignableComponentAttribute(string name)
        {
            Name = name;
        }

        /// <summary>The name under which the component is assigned.</summary>
        public string Name { get; private set; }
    }
}
