/*
 * Factory that pairs StringParameter with its controller. Build creates the nested
 * StringParameterController.Function from the Args function id and legends, with a default third
 * argument, and wraps it in a new StringParameterController.
 */
#region Using Directives

using System;

using PRIRORA.SolraLor.Parameters;

using NetTypes = PRIRORA.NetworkTypes;

#endregion

namespace PRIRORA.SolraLor.GenericControl.Construction
{
	public class StringParameterControllerFactory : ParameterControllerFactory
	{
		public StringParameterControllerFactory()
		{
		}

		protected internal override Type ControlledParameterType => typeof(StringParameter);

        protected override ParameterController Build(Args args)
        {
            return new StringParameterController(new StringParameterController.Function(args.FunctionId, args.Legends, default));
        }
    }
}
