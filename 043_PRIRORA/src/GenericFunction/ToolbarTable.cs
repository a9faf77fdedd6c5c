/*
 * Exposes one shared, reassignable severity trace source created at type initialization.
 */
using PRIRORA.Severity ;

namespace GenericFunction
{
	internal static class ToolbarTable
	{
		public static SeverityTraceSource activePath = new SeverityTraceSource("EnumGenericAssignerFunction", true) ;
	}
}
