/*
 * An immutable pair of two values, exposed as domain and signalCarrier, with value equality, a
 * combined hash code and a readable text form.
 */
namespace SolraLor
{
  internal sealed class ActionSettingsMethodTree<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 outputCollection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 childWrapper;
    
    [System.Diagnostics.DebuggerHidden]
    public ActionSettingsMethodTree(T0 outputCollection, T1 childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
    }

    public T0 domain => outputCollection;

    public T1 signalCarrier => childWrapper;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value) {
      // Returns false for null and for any other type, including this class with other type
      // arguments; both values are then compared with the default comparers, so two nulls match.
      if (!(value is ActionSettingsMethodTree<T0, T1> other)) {
        return false;
      }
      return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(outputCollection, other.outputCollection) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(childWrapper, other.childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
      // Multiplies and adds from a fixed seed: when both values are null, each default hash is 0,
      // so the result is the seed multiplied by -1521134295 twice.
      return (unchecked(-306684258 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(outputCollection)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(childWrapper);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
      return string.Format((System.IFormatProvider) null, "{{ domain = {0}, signalCarrier = {1} }}", (object) this.outputCollection?.ToString(), (object) this.childWrapper?.ToString());
    }
  }
}
