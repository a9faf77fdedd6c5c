/*
 * Abstract base that satisfies IHasActionLinkableFunctions by reporting no linkable functions.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.GenericFunctionLib;

namespace GenericFunction
{
    internal abstract class ActionSerializer : IHasActionLinkableFunctions
    {
        protected ActionSerializer()
        {
        }

        /// <summary>
        /// Never null; enumerating it yields nothing.
        /// </summary>
        public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions => Enumerable.Empty<GenericAssignerFunction>();
    }
}
