/*
 * Factory that pairs PulseParameter with its controller. Build takes the function id and legends
 * from its Args, wraps them in a PulseParameterControlBoolGenericFunction with a default third
 * argument, and passes that to a new PulseParameterController.
 */
#region Using Directives

using System;


using PRIRORA.SolraLor.GenericControl.GenericFunctions;
using PRIRORA.SolraLor.Parameters;

using NetTypes = PRIRORA.NetworkTypes;

#endregion

namespace PRIRORA.SolraLor.GenericControl.Construction
{
	public class PulseParameterControllerFactory : ParameterControllerFactory
	{
		public PulseParameterControllerFactory()
		{
		}

		protected internal override Type ControlledParameterType => typeof(PulseParameter);

        protected override ParameterController Build(Args args)
        {
            return new PulseParameterController(new PulseParameterControlBoolGenericFunction(args.FunctionId, args.Legends, default));
        }
    }
}
