using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// The naming scope in which view models build their assigner controls: each control is named
    /// NamePrefix + its own name and takes the scope's regularity, regular and index.
    /// </summary>
    public class AssignerScope : IDisposable
    {
        public AssignerScope()
        {
            NamePrefix = string.Empty;
        }

        /// <summary>
        /// A copy of <paramref name="other"/>, whose values the initializer may then change.
        /// </summary>
        public AssignerScope(AssignerScope other)
        {
            Regularity = other.Regularity;
            Regular = other.Regular;
            Index = other.Index;
            NamePrefix = other.NamePrefix;
        }

        public AssignerRegularity Regularity { get; set; }

        public int Regular { get; set; }

        public int Index { get; set; }

        public string NamePrefix { get; set; }

        /// <summary>
        /// A scope whose prefix is this one's followed by <paramref name="prefix"/>; this scope is
        /// left unchanged.
        /// </summary>
        public AssignerScope Extend(string prefix)
        {
            return new AssignerScope(this) { NamePrefix = NamePrefix + prefix };
        }

        public void Dispose()
        {
        }
    }
}
