/*
 * Abstract scope loader whose LoadInScope accepts any scope and does nothing.
 */
using PRIRORA.UIFramework.Assigner;


namespace UIFramework.Assigner {
  internal abstract class ConnectionManager :
      ILoadsInAssignerScope {


    public void LoadInScope ( AssignerScope assignerScope ) {}

  }
}
