/*
 * Handles boolean parameters by wrapping a new boolean generic function, built from the caller's
 * function id and legends, in a BoolParameterController.
 */
using System;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.SolraLor.GenericControl.Construction
{
    public class BoolParameterControllerFactory : ParameterControllerFactory
    {
        protected internal override Type ControlledParameterType => typeof(BoolParameter);

        protected override ParameterController Build(Args args)
        {
            // The last two arguments set the function's starting state: a default value and false.
            return new BoolParameterController(new GenericFunctions.BoolParameterControlBoolGenericFunction(args.FunctionId, args.Legends, default, false));
        }
    }
}
