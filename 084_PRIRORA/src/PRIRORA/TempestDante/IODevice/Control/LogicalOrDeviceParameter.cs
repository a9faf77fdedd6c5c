/*
 * Read-only boolean parameter whose value is the logical OR of other boolean parameters.
 * RegisterSwitchParameters adds sources and subscribes to their ValueUpdated events, and each
 * source update triggers RefreshValue. GetCurrentNativeValue computes the OR from the sources'
 * current FormattedValue. The source list is locked both while adding to it and while reading it.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;

namespace PRIRORA.TempestDante.IODevice.Control
{
    public sealed class LogicalOrDeviceParameter : BoolDeviceParameter
    {
        /// Track any parameters we are registered as an update handler for.
        private readonly List<BoolDeviceParameter<bool>> _registeredParameters = new List<BoolDeviceParameter<bool>>();

        public LogicalOrDeviceParameter(ParameterContext context) : base(context)
        {
            Name = context.Name;
        }
        
        /// <summary>
        /// Clients cannot write this value: CanSetValueInHost is false and SetValueInHost refuses
        /// with false.
        /// </summary>
        public override bool CanSetValueInHost => false;

        public void RegisterSwitchParameters(params BoolDeviceParameter<bool>[] parameters)
        {
            lock (_registeredParameters)
            {
                // Duplicates are not filtered: registering a parameter twice stores it twice and
                // subscribes the handler twice.
                _registeredParameters.AddRange(parameters);
                foreach (var parameter in parameters)
                {
                    parameter.ValueUpdated += HandleSwitchValueUpdated;
                }
            }
            // Refreshes once after registering so the value reflects the new sources without
            // waiting for one of them to change.
            RefreshValue();
        }

        public override bool GetCurrentNativeValue(out bool nativeValue)
        {
            lock (_registeredParameters)
            {
                // Example: sources false, true, false give true. With no sources registered, Any
                // yields false.
                nativeValue = _registeredParameters.Any(x => x.FormattedValue);
            }
            return true;
        }

        protected override bool SetValueInHost(bool formattedValue)
        {
            return false;
        }

        private void HandleSwitchValueUpdated(object sender, ParameterValueEventArgs<bool> e)
        {
            RefreshValue();
        }
    }
}
