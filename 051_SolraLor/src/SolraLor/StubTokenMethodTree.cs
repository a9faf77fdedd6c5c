/*
 * Binds a registeredHostId to a snapshottedHost in one read-only value with equality, hash and
 * text drawn from both fields.
 */
namespace SolraLor
{
  internal sealed class StubTokenMethodTree<T0, T1> {
    /// <summary>
    /// The raw fields are hidden from debugger views, so only the two properties appear there.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public StubTokenMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 registeredHostId => outputCollection;

    public T1 snapshottedHost => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      if (!(value is StubTokenMethodTree<T0, T1> other)) {
        return false;
      }
      // Comparison uses each type argument's default comparer, so a type implementing IEquatable
      // is compared through that interface.
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      // Because Equals and this method read the same two values through the same comparers, equal
      // pairs hash alike.
      return (unchecked(-1483453944 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      return string.Format((System.IFormatProvider) null, "{{ registeredHostId = {0}, snapshottedHost = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
