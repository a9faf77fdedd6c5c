/*
 * Event data carrying one flag that only code in the same assembly can set.
 */
using System;

namespace PRIRORA.SolraLor.Parameters
{
	public class IsApplyingGainRangeEventArgs : EventArgs
	{
		public bool IsApplyingGainRange
		{
			get { return isApplyingGainRange; }
			internal set { isApplyingGainRange = value; }
		}

		private bool isApplyingGainRange;
	}
}
