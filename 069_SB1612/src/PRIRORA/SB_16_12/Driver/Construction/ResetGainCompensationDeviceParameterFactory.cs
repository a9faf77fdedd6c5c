/*
 * Builds the reset-gain-compensation parameter for an analogue input from the context and a gain
 * compensation configuration. BookmarkProvider maps ResetCalibration and CrestReset to this
 * factory.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo.Annotations;
using System;
using System.Linq;

namespace PRIRORA.SB_16_12.Driver.Construction
{
    public sealed class ResetGainCompensationDeviceParameterFactory : ParameterFactory
    {
        public ResetGainCompensationDeviceParameterFactory()
        {
        }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            // OfType skips nulls and behaviours of other types. If two behaviours match, only the
            // first in array order is used.
            var gainCompensationConfiguration =
                behaviours.OfType<ISpecifiesGainCompensationConfiguration<AnalogueInputParameterId>>().FirstOrDefault();
            // With no configuration the parameter cannot be built, so Build throws an
            // ArgumentException that carries no message.
            if (gainCompensationConfiguration == null) throw new ArgumentException();

            return new ResetGainCompensationDeviceParameter<AnalogueInputParameterId>(context,
                gainCompensationConfiguration);
        }
    }
}
