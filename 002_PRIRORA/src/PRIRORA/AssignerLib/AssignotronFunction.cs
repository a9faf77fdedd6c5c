/*
 * Assigner function with no function id, no display, no initial value, and input and output both
 * marked invalid; input is ignored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	internal class AssignotronFunction : AssignerFunction
	{
		internal AssignotronFunction() :
			base(CommonFunctionIds.NoFunctionId, DisplayAs.DisplayAsNothing, null, InputValidity.InputInvalid, OutputValidity.OutputInvalid, DisplayUnits.DisplayUnitsUnknown)
		{
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		protected override void CollatePrepareData ()
		{
			base.CollatePrepareData ();
			// Runs after the base collation, so ResetTouch acts on the prepare data the base has
			// just built.
			ResetTouch (PrepareData);
		}
	}
}
