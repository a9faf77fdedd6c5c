/*
 * Exposes one shared trace source, named EnumToSwitch, through Source for logging errors from
 * enum-to-switch code.
 */
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using System.Runtime.CompilerServices;

namespace PRIRORA.Assigner
{
	static class EnumToSwitchTrace {
	    private static readonly SeverityTraceSource trace = new SeverityTraceSource("EnumToSwitch");
		public static SeverityTraceSource Source { get {

				return trace;
			}
		}
	}
}
