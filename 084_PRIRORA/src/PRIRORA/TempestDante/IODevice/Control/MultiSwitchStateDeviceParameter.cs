using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
	/// <summary>
	/// Fired as a pulse, it drives every registered switch to the same target state.
	/// </summary>
	[ParameterType(typeof(PulseParameter))]
	public sealed class MultiSwitchStateDeviceParameter : MacroDeviceParameter
	{
		private readonly bool m_TargetSwitchState;
		private readonly List<BoolDeviceParameter<bool>> m_Switches = new List<BoolDeviceParameter<bool>>();

		public MultiSwitchStateDeviceParameter([NotNull] ParameterContext context, bool targetSwitchState = false)
			: base(context)
		{
			m_TargetSwitchState = targetSwitchState;
			Name = context.Name;		// Make a real effort here, per the comment in the Name property, not to depend on hosted parameter construction order
		}

		/// <summary>
		/// Registers a BoolDeviceParameter (e.g.) for inclusion in the pulse command. 
		/// </summary>
		public void RegisterSwitchParameters(params BoolDeviceParameter<bool>[] parameters)
		{
			// Duplicates are not filtered, so a switch registered twice gets set twice per pulse.
			lock (m_Switches)
			{
				m_Switches.AddRange(parameters);
			}
		}

		public void DeregisterAllSwitchParameters()
		{
			lock (m_Switches)
			{
				m_Switches.Clear();
			}
		}

		protected override void Fire()
		{
			lock (m_Switches)
			{
				// The lock is held while each RequestSet runs, so handlers that register or
				// deregister switches on another thread wait until the loop finishes.
				foreach (BoolDeviceParameter<bool> parameter in m_Switches)
				{
					parameter.RequestSet(m_TargetSwitchState);
				}
			}
		}
	}
}
