/*
 * Pairs a sequenceNumber value with an isValid value in a read-only object whose equality and hash
 * depend on both values alike.
 */
namespace SolraLor
{
  internal sealed class AddinServiceMethodTree<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public AddinServiceMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 sequenceNumber => outputCollection;

    public T1 isValid => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      // The pattern test fails for null and for instances with other type arguments, so those are
      // never equal.
      if (!(value is AddinServiceMethodTree<T0, T1> other)) {
        return false;
      }
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      // Starts from a per-type seed; the first hash is multiplied by -1521134295 while the second
      // is added plain, so the two positions weigh differently.
      return (unchecked(355390036 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      return string.Format((System.IFormatProvider) null, "{{ sequenceNumber = {0}, isValid = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
