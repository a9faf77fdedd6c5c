/*
 * Exposes a list of integers to displays as an assigner function named after the given regularity,
 * while ignoring incoming values. Callers push lists through SendValues.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;

namespace IODevice.GenericControl
{
	internal class IntListAssignerFunction : AssignerFunction
	{
		private static readonly IntListValueEventArgs EmptyValue = new IntListValueEventArgs(new List<int>());

		public IntListAssignerFunction(AssignerRegularity regularity)
			: base(CreateFunctionId(regularity), DisplayAs.PowerLed, EmptyValue, InputValidity.EventsAreIgnored, OutputValidity.EventsAreAllowed, DisplayUnits.Count, LedColourType.StateLed, true) { }

		private static FunctionId CreateFunctionId(AssignerRegularity regularity)
		{
			// Whatever regularity is passed, the id uses SerialConnection with zero numbers, so
			// only the name varies.
			return new FunctionId(regularity.ToString(), AssignerRegularity.SerialConnection, 0, 0);
		}

		/// <summary>
		/// The values are copied into a new list before sending.
		/// </summary>
		public void SendValues(IEnumerable<int> values) { this.SendToDisplays(new IntListValueEventArgs(values.ToList())); }

		protected override void Input(ValueEventArgs e) { }
	}
}
