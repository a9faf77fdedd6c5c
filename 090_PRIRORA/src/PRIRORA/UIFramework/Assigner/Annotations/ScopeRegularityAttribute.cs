using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    /// <summary>
    /// Gives the assigner regularity of the scope a view model opens.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ScopeRegularityAttribute : Attribute
    {
        public ScopeRegularityAttribute(AssignerRegularity regularity)
        {
            Regularity = regularity;
        }

        /// <summary>The scope regularity.</summary>
        public AssignerRegularity Regularity { get; private set; }
    }
}
