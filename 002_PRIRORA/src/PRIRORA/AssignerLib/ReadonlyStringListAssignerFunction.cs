/*
 * Display-only string list function that derives directly from AssignerFunction rather than
 * DisableableAssignerFunction, and takes a FunctionId. Both constructors end at the FunctionId
 * constructor, and input is ignored.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyStringListAssignerFunction : AssignerFunction
	{
		/// <summary>
		/// A null initialValue is passed to the base unchanged.
		/// </summary>
		public ReadonlyStringListAssignerFunction (FunctionId functionId, StringListValueEventArgs initialValue = null, string[] legends = null) : 
			base (functionId, DisplayAs.DisplayAsStringList, initialValue, InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown)
		{
			if (legends != null)
			{
				AddLegends (legends);
			}
		}

		/// <summary>
		/// Builds a FunctionId from name, regularity, regular and index, and passes the remaining
		/// arguments by name.
		/// </summary>
		public ReadonlyStringListAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, StringListValueEventArgs initialValue = null, string[] legends = null) :
			this (new FunctionId (name, regularity, regular, index), initialValue: initialValue, legends: legends)
		{
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		/// <summary>
		/// Each call wraps the given list in new args for the displays.
		/// </summary>
		public void SendValue (List<string> newStringList)
		{
			SendToDisplays (new StringListValueEventArgs (newStringList));
		}
	}
}
