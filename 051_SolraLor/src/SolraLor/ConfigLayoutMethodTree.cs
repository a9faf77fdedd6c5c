/*
 * Supplies a Name that always reads as empty and ignores assignments, leaving NameChanged to
 * subclasses to implement.
 */
namespace SolraLor {
  internal abstract class ConfigLayoutMethodTree : PRIRORA.SolraLor.INameable {
      protected ConfigLayoutMethodTree() {}

    public abstract event System.EventHandler<PRIRORA.SolraLor.NameChangedEventArgs> NameChanged;

    public string Name {
      get {
        return string.Empty;
      }
      set {
      }
    }
  }
}
