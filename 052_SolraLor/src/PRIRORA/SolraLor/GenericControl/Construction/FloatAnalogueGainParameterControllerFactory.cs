/*
 * Maps FloatGainParameter to a FloatAnalogueGainParameterController built from the function id,
 * with a default second argument and null third, and no legends.
 */
using System;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.SolraLor.GenericControl.Construction
{
    public class FloatAnalogueGainParameterControllerFactory : ParameterControllerFactory
    {
        protected internal override Type ControlledParameterType => typeof(FloatGainParameter);

        protected override ParameterController Build(Args args)
        {
            return new FloatAnalogueGainParameterController(args.FunctionId, default, null);
        }
    }
}
