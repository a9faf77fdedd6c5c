/*
 * Trigger switch assigner function with LED states for pressed and released, defaulting to
 * LedStatus.On and LedStatus.Off with a blue base colour. All three constructors end at the
 * FunctionId constructor, which passes null as the sixth base argument.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.AssignerLib
{
	public class LedEventTriggerSwitchAssignerFunction : EventTriggerSwitchAssignerFunction
	{
		/// <summary>
		/// Builds a FunctionId from name, regularity, regular and index, then delegates.
		/// </summary>
		public LedEventTriggerSwitchAssignerFunction (string name, AssignerRegularity regularity, int regular, int index,
			string[] legends, Action triggerAction,
			LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off, LedColourType baseColour = LedColourType.Blue) :

			this (new FunctionId(name, regularity, regular, index), legends, triggerAction, pressedLedStatus, releasedLedStatus, baseColour)
		{
		}

		public LedEventTriggerSwitchAssignerFunction (FunctionId functionId, string[] legends, Action triggerAction, LedStatus pressedLedStatus = LedStatus.On, 
			LedStatus releasedLedStatus = LedStatus.Off, LedColourType baseColour = LedColourType.Blue) : 
			base(functionId, legends, triggerAction, pressedLedStatus, releasedLedStatus, null, baseColour)
		{
		}

		/// <summary>
		/// Wraps the single legend in a one-element array; this form takes no baseColour, so Blue
		/// is always used.
		/// </summary>
		public LedEventTriggerSwitchAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, string legend, Action triggerAction, 
			LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off) : 
			this (name, regularity, regular, index, new[] { legend }, triggerAction, pressedLedStatus, releasedLedStatus)
		{
		}
	}
}
