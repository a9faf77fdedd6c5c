/*
 * Provides a base for boolean device parameters: it compares values by plain equality, parses text
 * input and reports the shared accepted-values string.
 */
using System;
using System.Diagnostics.Contracts;
using PRIRORA.Severity;
namespace PRIRORA.IODevice.Parameter
{
    public abstract class BoolDeviceParameter<TNativeValue> : DeviceParameter<TNativeValue, bool>
    {
        protected BoolDeviceParameter(IHostsDeviceParameters host) : base(host)
        { }

        protected sealed override bool AreConsideredEqual(bool first, bool second)
        {
            return first == second;
        }

        protected internal sealed override bool SetValue(string paramValue)
        {
            // A string that fails Boolean.TryParse returns false without ever calling RequestSet.
            return Boolean.TryParse(paramValue, out bool set) && RequestSet(set);
        }

        public sealed override string AcceptedValues => BoolValueHelper.StaticAcceptedValues;
    }
}
