/*
 * Pairs a pair value with a mappedAddress value into one immutable object with value equality,
 * combined hashing and text output.
 */
namespace SolraLor
{
  internal sealed class OutlineDictionaryMethodTree<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    /// <summary>
    /// The debugger attributes hide both backing fields from debugger views and step over the
    /// members marked hidden.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public OutlineDictionaryMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 pair => outputCollection;

    public T1 mappedAddress => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      if (!(value is OutlineDictionaryMethodTree<T0, T1> other)) {
        return false;
      }
      // Both positions must match under the default comparers; two pairs with null in the same
      // place still count as equal.
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      // The first hash is scaled by -1521134295 while the second is added as is, so the two
      // positions weigh differently.
      return (unchecked(-1041083611 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      return string.Format((System.IFormatProvider) null, "{{ pair = {0}, mappedAddress = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
