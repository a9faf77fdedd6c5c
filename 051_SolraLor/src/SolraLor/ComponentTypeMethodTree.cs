/*
 * Stores a groupingId and a groupable value as an immutable pair that equals another pair with
 * equal values in the same positions.
 */
namespace SolraLor
{
  internal sealed class ComponentTypeMethodTree<T0, T1> {
    /// <summary>
    /// These debugger attributes keep the raw fields out of debugger views, leaving the properties
    /// as the visible surface.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public ComponentTypeMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 groupingId => outputCollection;

    public T1 groupable => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      if (!(value is ComponentTypeMethodTree<T0, T1> other)) {
        return false;
      }
      // Both comparisons use each type argument's default comparer, so reference types without
      // their own equality compare by reference.
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      return (unchecked(-1944608649 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      // With groupingId 7 and groupable "a" the text is "{ groupingId = 7, groupable = a }".
      return string.Format((System.IFormatProvider) null, "{{ groupingId = {0}, groupable = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
