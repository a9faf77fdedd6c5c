/*
 * Builds the same analogue gain controller as the plain gain factory, for
 * FloatCompensatedGainParameter, and also constructs a pair of nudge switches on the same function
 * id.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.SolraLor.GenericControl.Construction
{
    public class FloatCompensatedAnalogueGainParameterControllerFactory : ParameterControllerFactory
    {
        protected internal override Type ControlledParameterType => typeof(FloatCompensatedGainParameter);

        protected override ParameterController Build(Args args)
        {
            FloatAnalogueGainParameterController pc = new FloatAnalogueGainParameterController(args.FunctionId, default, null);
            // The switches are named by appending ".NudgeDecrement" or ".NudgeIncrement" to the
            // function name, carry short and long legends, and use deltas of -3 and +3.
            var nudgeDecrement = new RealToDeltaSwitch(args.FunctionId, args.FunctionId.Name + ".NudgeDecrement", new[] { "Dec", "Decrement" }, -3);
            var nudgeIncrement = new RealToDeltaSwitch(args.FunctionId, args.FunctionId.Name + ".NudgeIncrement", new[] { "Inc", "Increment" }, 3);
            return pc;
        }
    }
}
