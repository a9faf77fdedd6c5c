/*
 * Integer parameter controller bound to a MeterParameterFunction, adding nothing to
 * ParameterController<int>.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
	internal class MeterParameterController : ParameterController<int>
	{
		public MeterParameterController(MeterParameterFunction function)
			: base(function)
		{
		}
	}
}
