using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace Assigner
{
	/// <summary>
	/// Bitmap area with no function of its own; it takes no input and reacts to no touches.
	/// </summary>
	internal class BitmapSite : AssignerFunction
	{
		internal BitmapSite() :
			base(CommonFunctionIds.NoFunctionId, DisplayAs.BitmapSite, null, InputValidity.PriroraDisplay, OutputValidity.PriroraDisplay, DisplayUnits.First)
		{
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		protected override void CollatePrepareData ()
		{
			base.CollatePrepareData ();
			// Runs after the base has built the prepare data, so it clears the touch settings the
			// base has just written.
			ResetTouch (PrepareData);
		}
	}
}
