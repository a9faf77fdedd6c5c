/*
 * Bundles an orderedComponentSet value and an io value into one read-only object that compares,
 * hashes and prints by both values.
 */
namespace SolraLor
{
  internal sealed class ActivityResolverMethodTree<T0, T1> {
    /// <summary>
    /// The debugger attributes hide the raw fields and let the debugger step over the marked
    /// members, so only the two properties show while debugging.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public ActivityResolverMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 orderedComponentSet => outputCollection;

    public T1 io => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      if (!(value is ActivityResolverMethodTree<T0, T1> other)) {
        return false;
      }
      // Uses the EqualityComparer defaults, so IEquatable implementations are used and null equals
      // only null.
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      return (unchecked(-268448422 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      // Doubled braces print as literal braces; a null value prints as empty, so values 3 and null
      // give "{ orderedComponentSet = 3, io =  }".
      return string.Format((System.IFormatProvider) null, "{{ orderedComponentSet = {0}, io = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
