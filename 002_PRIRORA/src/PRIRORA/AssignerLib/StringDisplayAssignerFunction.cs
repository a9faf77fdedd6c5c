/*
 * Display-only string function built on AssignerFunction with the same shape as the string list
 * type: both constructors end at the FunctionId constructor, and input is ignored. It defines no
 * send method of its own.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class StringDisplayAssignerFunction : AssignerFunction
	{
		/// <summary>
		/// A null initialValue is passed to the base unchanged, and null legends add nothing.
		/// </summary>
		public StringDisplayAssignerFunction (FunctionId functionId, TextValueEventArgs initialValue = null, string[] legends = null) : 
			base (functionId, DisplayAs.DisplayAsString, initialValue, InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown)
		{
			if (legends != null)
			{
				AddLegends (legends);
			}
		}

		/// <summary>
		/// Builds a FunctionId and passes initialValue and legends through by name.
		/// </summary>
		public StringDisplayAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, TextValueEventArgs initialValue = null, string[] legends = null) :
			this (new FunctionId (name, regularity, regular, index), initialValue: initialValue, legends: legends)
		{
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}
	}
}
