/*
 * Abstract base that meets IHasActionLinkableFunctions by returning an empty sequence, so this
 * base offers nothing to link or unlink.
 */
namespace GenericFunction
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.AssignerLib;
    using PRIRORA.GenericFunctionLib;

    internal abstract class ConfigAttribute : IHasActionLinkableFunctions
    {
        protected ConfigAttribute()
        {
        }

        public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions
        {
            get { return Enumerable.Empty<GenericAssignerFunction>(); }
        }
    }

}
