using System;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    /// <summary>
    /// Gives the prefix that a view model adds to the assigner scope name of everything it holds,
    /// e.g. "Line." or "Fan.".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ScopeNamePrefixAttribute : Attribute
    {
        public ScopeNamePrefixAttribute(string prefix)
        {
            Prefix = prefix;
        }

        /// <summary>The scope name prefix.</summary>
        public string Prefix { get; private set; }
    }
}
