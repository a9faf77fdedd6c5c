/*
 * Builds a reset-gain-compensation parameter from the first behaviour that supplies a gain
 * compensation configuration for analogue input ids. OfType skips non-matching and null entries,
 * and any later matches are ignored.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo.Annotations;
using System;
using System.Linq;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    public sealed class ResetGainCompensationDeviceParameterFactory : ParameterFactory
    {
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var configuration = behaviours.OfType<ISpecifiesGainCompensationConfiguration<AnalogueInputParameterId>>().FirstOrDefault();

            if (configuration == null)
            {
                // With no matching behaviour, this throws before any parameter object is created.
                throw new ArgumentException();
            }

            return new ResetGainCompensationDeviceParameter<AnalogueInputParameterId>(context, configuration);
        }
    }
}
