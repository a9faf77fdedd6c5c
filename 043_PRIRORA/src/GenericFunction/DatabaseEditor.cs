/*
 * Supplies derived database editors with an always-empty list of action-linkable functions, so
 * they meet IHasActionLinkableFunctions without exposing any.
 */
namespace GenericFunction
{
    using System.Linq;
    using System.Collections.Generic;

    using PRIRORA.GenericFunctionLib;

    internal abstract class DatabaseEditor : IHasActionLinkableFunctions
    {
        protected DatabaseEditor()
        {

        }

        public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions
        {
            get
            {
                // The property is not virtual, so derived editors cannot replace this empty
                // result.
                return Enumerable.Empty<GenericAssignerFunction>();
            }
        }
    }
}
