using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// Nameable base whose name is always empty.
    /// </summary>
    internal abstract class SolutionDriveConverter : INameable
  {
        protected SolutionDriveConverter() {
        }

        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        public string Name {
            get {
                // The name is always empty and assignments are ignored.
                return string.Empty;
            }
            set {
            }
        }
    }
}
