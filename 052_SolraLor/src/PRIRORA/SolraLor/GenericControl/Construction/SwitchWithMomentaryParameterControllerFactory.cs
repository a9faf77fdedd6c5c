/*
 * Factory for SwitchWithMomentaryParameter that reuses the bool path. Build wraps the Args
 * function id and legends in a BoolParameterControlBoolGenericFunction for a
 * BoolParameterController, and also constructs a LatchToMomentarySwitch for the same id.
 */
#region Using Directives

using System;

using PRIRORA.AssignerLib.Adaptors;

using PRIRORA.SolraLor.GenericControl.GenericFunctions;
using PRIRORA.SolraLor.Parameters;

using NetTypes = PRIRORA.NetworkTypes;

#endregion

namespace PRIRORA.SolraLor.GenericControl.Construction
{
	public class SwitchWithMomentaryParameterControllerFactory : ParameterControllerFactory
	{
		public SwitchWithMomentaryParameterControllerFactory()
		{
		}

        protected internal override Type ControlledParameterType => typeof(SwitchWithMomentaryParameter);

        protected override ParameterController Build(Args args)
        {
            var controller = new BoolParameterController(new BoolParameterControlBoolGenericFunction(args.FunctionId, args.Legends, default));
            // The second argument appends ".Momentary" to the id's name, so "Mute" becomes
            // "Mute.Momentary". No reference to this object is kept; only the bool controller is
            // returned.
            new LatchToMomentarySwitch(args.FunctionId, args.FunctionId.Name + ".Momentary");
            return controller;
        }
    }
}
