/*
 * Abstract base whose action-linkable function list always comes back empty.
 */
using PRIRORA.GenericFunctionLib;
using System.Collections.Generic;
using System.Linq;

namespace GenericFunction {
  internal abstract class ProjectFactory : IHasActionLinkableFunctions {
    protected ProjectFactory() {
    }

    public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions {
      get {
        // This property is not virtual, so subclasses cannot override it to supply items.
        return Enumerable.Empty<GenericAssignerFunction>();
      }
    }
  }
}
