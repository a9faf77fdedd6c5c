/*
 * Enum assigner function that forwards each incoming enum value to an action supplied by the
 * caller.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.AssignerLib
{
	public class EventEnumAssignerFunction<TEnum> : EnumAssignerFunction<TEnum> where TEnum : struct
	{
		private readonly Action<TEnum> action;

		public EventEnumAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, TEnum initialValue, Action<TEnum> action) : 
			base(name, regularity, regular, index, initialValue)
		{
			this.action = action;
		}

		protected internal override void Input (ValueEventArgs e)
		{
			// Args of any other type, including enum args for a different enum type, are ignored
			// and the action is not called.
			if (e is EnumValueEventArgs<TEnum> valueEventArgs)
			{
				action (valueEventArgs.EnumValue);
			}
		}
	}
}
