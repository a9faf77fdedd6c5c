/*
 * Output actions pair a required data payload (event, GPO collection or MIDI message) with armed
 * and one-shot state. Fire calls the DoFire delegate with the action's uid only while armed,
 * disarms one-shot actions and records HasFired. Each subclass builds its Settings snapshot by
 * casting Data to its own payload type with `as`.
 */
using PRIRORA.NetworkTypes.EventLib;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using System;

namespace PRIRORA.TalbeVik.OutputActionLib
{
	public class EventOutputAction : OutputAction
	{
		public override OutputActionEventArgs Settings => new EventOutputActionEventArgs(Data as EventInfo, Armed, OneShot, HasFired);

		public EventOutputAction(int uid, EventInfo data, bool armed, bool oneShot)
			: base(uid, data, armed, oneShot)
		{
		}
	}

	public class GpiOutputAction : OutputAction
	{
		public override OutputActionEventArgs Settings => new GpioOutputActionEventArgs(Data as GpoCollection, Armed, OneShot, HasFired);

		public GpiOutputAction(int uid, GpoCollection data, bool enabled, bool oneShot)
			: base(uid, data, enabled, oneShot)
		{
		}
	}

	public class MidiOutputAction : OutputAction
	{
		private readonly bool sendToAllChannels;

		public override OutputActionEventArgs Settings => new MidiOutputActionEventArgs(Data as MidiMessage, Armed, OneShot, HasFired, sendToAllChannels);

		public bool SendToAllChannels => sendToAllChannels;

		/// <summary>
		/// Data is typed as any IOutputActionData here, so Settings yields a null message if the
		/// payload is not a MidiMessage.
		/// </summary>
		public MidiOutputAction(int uid, IOutputActionData data, bool enabled, bool oneShot, bool sendToAllChannels)
			: base(uid, data, enabled, oneShot)
		{
			this.sendToAllChannels = sendToAllChannels;
		}
	}

	public abstract class OutputAction : ActionBase<OutputActionEventArgs>
	{
		public delegate void DoFireFn(int uid);

		private readonly IOutputActionData data;

		/// <summary>
		/// Actions sort by their data, so ordering follows the payload's comparison; the override
		/// is sealed so subclasses keep it.
		/// </summary>
		public override sealed IComparable SortOn => data;

		public IOutputActionData Data => data;

		public DoFireFn DoFire { get; set; }

		protected OutputAction(int uid, IOutputActionData data, bool armed, bool oneShot)
			: base(uid, armed, oneShot)
		{
			this.data = data ?? throw new ArgumentNullException("data");
		}

		public void Fire()
		{
			if (Armed)
			{
				// The delegate is copied to a local before the null check, so clearing DoFire
				// between the check and the call cannot cause a null invocation.
				DoFireFn doFire = DoFire;
				if (doFire != null)
				{
					doFire(Uid);
				}
				// Disarming and HasFired happen even when no delegate is set. A one-shot action
				// fires once and stays fired, while a repeating one stays armed.
				if (OneShot)
				{
					Armed = false;
				}
				HasFired = true;
			}
		}

		public override string ToString()
		{
			return base.ToString() + " Armed:" + Armed + " OneShot:" + OneShot + " Fired:" + HasFired + " Data:" + data;
		}
	}
}
