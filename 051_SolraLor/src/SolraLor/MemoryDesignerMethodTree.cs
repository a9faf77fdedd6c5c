/*
 * Keeps two values as an immutable pair; unlike the similar pairs in this namespace, the first
 * value is read through the method transparentIdentifier rather than through a property.
 */
namespace SolraLor
{
  internal sealed class MemoryDesignerMethodTree<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public MemoryDesignerMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 transparentIdentifier() => outputCollection;

    public T1 reverseMappedAddress => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      // Null and objects of any other type, including this class with other type arguments, are
      // never equal to this pair.
      if (!(value is MemoryDesignerMethodTree<T0, T1> other)) {
        return false;
      }
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      // The seed product sits in an unchecked block so its overflow is allowed; the two value
      // hashes are then added in by multiply-and-add.
      return (unchecked(-1605070860 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      // Null values print as empty, and the doubled braces produce the surrounding literal braces.
      return string.Format((System.IFormatProvider) null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
