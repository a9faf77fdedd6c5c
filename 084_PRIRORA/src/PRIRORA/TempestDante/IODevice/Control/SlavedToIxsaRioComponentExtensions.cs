using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Device;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Control
{
	/// <summary>
	/// A single stateless instance gives shared conmon behaviour to parameter types that cannot
	/// share a base class.
	/// </summary>
	public class SlavedToIxsaRioComponentExtensions
	{
        private static readonly Lazy<SlavedToIxsaRioComponentExtensions> Implementation = new Lazy<SlavedToIxsaRioComponentExtensions>(() => new SlavedToIxsaRioComponentExtensions());
        public static SlavedToIxsaRioComponentExtensions Instance => Implementation.Value;

        private SlavedToIxsaRioComponentExtensions()
        { }

		/// <summary>
		/// Provides a getter to provide a return value of false when the conmon value manager hasn't been 
		/// constructed "yet" [i.e. in a non- applicable lifecycle stage] rather than needing a default primed for 
		/// the responsibilities of the implementor.
		/// </summary>
		public bool GetCurrentNativeValue<T>(IConMonValueManager valueManager, out T result)
		{
			if (valueManager != null)
			{
				return valueManager.GetLastReceivedState(out result);
			}
			result = default(T);
			return false;
		}

		/// <summary>
		/// Provides a base implementation of should propagate specifically targetting logic contained within 
		/// its eventual callers. This exists because the values for parameters like "BoolDeviceParameter" would not 
		/// be able to know about each other's last received values.
		/// </summary>
		public bool ShouldPropagateReceivedNativeValue<TNativeValue, TFormattedValue>(TNativeValue nativeValue, [NotNull] DeviceParameter<TNativeValue, TFormattedValue> parameter)
		{
			TFormattedValue formattedValue;
			if (!parameter.ConvertNativeValueToFormattedValue(nativeValue, out formattedValue))
			{
				return false;
			}

			var asSupportsConMonValueManager = parameter as ISupportsConMonValueManager;
			if (asSupportsConMonValueManager != null)
			{
				var valueManager = asSupportsConMonValueManager.ConMonValueManager;
				// With no manager attached yet, received values are propagated. Only an attached
				// manager can veto them.
				return valueManager == null || valueManager.ShouldApplyReceivedState(formattedValue);
			}

			return true;
		}

		/// <summary>
		/// Provides as base implementation for determining whether something is setup yet
		/// </summary>
		public bool GetCurrentRequestedValueIsFromDependencyThread(IConMonValueManager valueManager, [CanBeNull] SeverityTraceSource trace = null)
		{
			if (valueManager != null)
			{
				if (trace != null)
				{
					trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("{0}: LastRequestThreadId = {1}; ReceivedStateDependencyThreadId = {2}",
						"GetCurrentRequestedValueIsFromDependencyThread", valueManager.LastRequestThreadId, valueManager.ReceivedStateDependencyThreadId));
				}

				// True only when the latest request was made on the thread the manager marks as
				// its received-state dependency thread. With no such thread recorded, this is
				// always false.
				return valueManager.ReceivedStateDependencyThreadId.HasValue && valueManager.ReceivedStateDependencyThreadId == valueManager.LastRequestThreadId;
			}
			return false;
		}

		/// <summary>
		/// Provides a base implementation of set value in host for simple setting of a parameter's value to an underlying value manager's value
		/// </summary>
		public bool SetValueInHost<T>(ParameterValueForHost<T> parameterValueForHost, bool pushOutState = true)
		{
			DeviceParameter parameter = parameterValueForHost.Parameter;
			IConMonValueManager valueManager = parameterValueForHost.ValueManager;
			T formattedValue = parameterValueForHost.FormattedValue;

			// Propagation is requested only when the parameter's policy is InfluencesState. A null
			// parameter never propagates.
			return valueManager != null && valueManager.RequestSetState(formattedValue, parameter != null && parameter.PropagationPolicy == SolraLor.PropagationPolicy.InfluencesState, pushOutState);
		}

		/// <summary>
		/// Convenience method cast to static type when invoked on a parameter other than its own conmon value manager
		/// </summary>
		public bool SetValueInHost<T>(DeviceParameter parameter, IConMonValueManager valueManager, T formattedValue)
		{
			return SetValueInHost<T>(new ParameterValueForHost<T>
				{
					Parameter = parameter,
					ValueManager = valueManager,
					FormattedValue = formattedValue
				});
		}

		/// <summary>
		/// Provides a convenient wrapper for commands which have used SetValueInHost in order to perform the sequence atomically, but done so with a target 
		/// conmon value manager rather than on itself.
		/// </summary>
		public bool SetValuesInHost<T>(IEnumerable<ParameterValueForHost<T>> valuesBySlave)
		{
			PriroraAssert.Assert(valuesBySlave != null);

			// Only managers that are IxsaRioComponent instances are pushed. Other
			// accepted values are set but never pushed out.
			var valuesBySlaveProper = new List<KeyValuePair<IxsaRioComponent, object>>();
			foreach (var valueForHost in valuesBySlave)
			{
				IConMonValueManager valueManager = valueForHost.ValueManager;
				T formattedValue = valueForHost.FormattedValue;
                // Each state is set without pushing, so all values can be sent together in one
                // push afterwards.
                if (SetValueInHost(valueForHost, pushOutState: false))
				{
					var valueManagerProper = valueManager as IxsaRioComponent;
					if (valueManagerProper != null)
					{
						valuesBySlaveProper.Add(new KeyValuePair<IxsaRioComponent, object>(valueManagerProper, formattedValue));
					}
				}
			}

			// The first component pushes the whole batch. An empty batch returns false without
			// pushing anything.
			return valuesBySlaveProper.Any() && valuesBySlaveProper.First().Key.PushOutStates(valuesBySlaveProper);
		}
	}
}
