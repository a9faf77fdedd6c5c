/*
 * Base for types that offer action-linkable functions; it always reports an empty sequence.
 */
using PRIRORA.GenericFunctionLib ;

namespace GenericFunction
{
	internal abstract class ControlDictionary : IHasActionLinkableFunctions
	{
		protected ControlDictionary() { }
		public System.Collections.Generic.IEnumerable<GenericAssignerFunction> ActionLinkableFunctions => System.Linq.Enumerable.Empty<GenericAssignerFunction>() ;
	}
}
