/*
 * Maps IntParameter to an IntParameterController around a new function built from the function id,
 * legends and a default third argument.
 */
using System;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.SolraLor.GenericControl.Construction
{
    public sealed class IntParameterControllerFactory : ParameterControllerFactory
    {
        protected internal override Type ControlledParameterType => typeof(IntParameter);

        protected override ParameterController Build(Args args)
        {
            return new IntParameterController(new IntParameterController.Function(args.FunctionId, args.Legends, default));
        }
    }
}
