using PRIRORA.Severity;
using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// A generic assigner function which is a user-entered text
	/// and is just passed through whatever text the user enters
	/// </summary>
	public class TextGenericAssignerFunction : GenericAssignerFunction
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("TextGenericAssignerFunction");

		/// <summary>
		/// name is the name and description to use
		/// legends are the displayed values for where the generic function differs because of any parameter
		/// </summary>
		public TextGenericAssignerFunction(FunctionId functionId, string[] legends, TextGenericFunction genFunc)
			: base(functionId, DisplayAs.DisplayAsString, legends, genFunc)
		{ }

		//a constructor that builds the function ID from its parts
		public TextGenericAssignerFunction(string name, PRIRORA.NetworkTypes.AssignerRegularity regularity, int regular, int index, string[] legends, TextGenericFunction genFunc) : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
		{ }

		/// <summary>
		/// AssignerAction allows us to convert linkedRawInputVal into the value we want to execute
		/// </summary>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			// Non-text input throws rather than being ignored.
			ignoreAction = false;

			//linkedRawInputVal will be txt
			if (!(linkedRawInputVal is TextValueEventArgs))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not a TextValueEventArgs, it is {0}", linkedRawInputVal.GetType());
				throw new ArgumentOutOfRangeException("linkedRawInputVal", "not a TextValueEventArgs");
			}

			// A new args object is returned, holding the same text value.
			return new TextValueEventArgs(((TextValueEventArgs)linkedRawInputVal).TxtValue);
		}
	}
}
