/*
 * Holds a groupingId and a domain together as one immutable value with equality, hashing and text
 * built from both.
 */
namespace SolraLor
{
  internal sealed class CommandProviderMethodTree<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public CommandProviderMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 groupingId => outputCollection;

    public T1 domain => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      // Only an object of exactly this constructed type can be equal; anything else, null
      // included, gives false.
      if (!(value is CommandProviderMethodTree<T0, T1> other)) {
        return false;
      }
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      // Example with both hashes zero: the result is the seed multiplied by -1521134295 and then
      // again by -1521134295.
      return (unchecked(-479543836 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      // Values are turned into strings before formatting; a null value yields empty text.
      return string.Format((System.IFormatProvider) null, "{{ groupingId = {0}, domain = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
