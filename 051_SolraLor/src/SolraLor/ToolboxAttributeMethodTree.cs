/*
 * Groups a domain and an index into an immutable pair whose equality and hash code come from both
 * values.
 */
namespace SolraLor
{
  internal sealed class ToolboxAttributeMethodTree<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public ToolboxAttributeMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 domain => outputCollection;

    public T1 index => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      // Rejects null and anything not of exactly this constructed type before comparing values.
      if (!(value is ToolboxAttributeMethodTree<T0, T1> other)) {
        return false;
      }
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      // Seed 260662638 makes this pair type start its hash from its own constant before the two
      // value hashes are mixed in.
      return (unchecked(260662638 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      // An index of 2 and domain text d produce "{ domain = d, index = 2 }".
      return string.Format((System.IFormatProvider) null, "{{ domain = {0}, index = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
