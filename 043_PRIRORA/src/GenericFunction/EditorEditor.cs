/*
 * Abstract base that implements IHasActionLinkableFunctions while offering no linkable functions.
 */
using PRIRORA.GenericFunctionLib;
using System.Collections.Generic;
using System.Linq;

namespace GenericFunction
{
    internal abstract class EditorEditor : IHasActionLinkableFunctions
    {
        protected EditorEditor() { }

        /// <summary>
        /// Each read returns an empty sequence, never null.
        /// </summary>
        public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions => Enumerable.Empty<GenericAssignerFunction>();
    }
}
