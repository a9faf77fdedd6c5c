/*
 * Wraps an Id and a Domain as an immutable pair that compares, hashes and prints by those two
 * values.
 */
namespace SolraLor
{
  internal sealed class PartitionFactoryMethodTree<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public PartitionFactoryMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 Id => outputCollection;

    public T1 Domain => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      // Gives false for null, for other types and for this class with other type arguments.
      if (!(value is PartitionFactoryMethodTree<T0, T1> other)) {
        return false;
      }
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      // Hash of two null values: each default hash is 0, leaving the seed 1734999787 multiplied by
      // -1521134295 twice.
      return (unchecked(1734999787 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      // With Id 4 and a null Domain the text is "{ Id = 4, Domain =  }".
      return string.Format((System.IFormatProvider) null, "{{ Id = {0}, Domain = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
