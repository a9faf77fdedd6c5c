namespace GenericFunction;

using System;

/// <summary>
/// Attribute taking an assembly information text.
/// </summary>
internal class AssemblyInfoAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AssemblyInfoAttribute"/> class.
    /// </summary>
    /// <param name="str">The information text; it is not stored.</param>
    public AssemblyInfoAttribute(string str) { }
}
