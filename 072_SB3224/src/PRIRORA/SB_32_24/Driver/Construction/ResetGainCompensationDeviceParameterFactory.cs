using System;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_32_24.Driver.Construction
{
    /// <summary>
    /// Device parameter factory to create a <see cref="ResetGainCompensationDeviceParameter{T}" />.
    /// </summary>
    public sealed class ResetGainCompensationDeviceParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Builds a parameter using the supplied context and behaviours.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="behaviours">The behaviours.</param>
        /// <returns>The new parameter.</returns>
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            // Only the first behaviour that provides gain compensation configuration for analogue
            // inputs is used; any others are ignored.
            var ability = behaviours.OfType<ISpecifiesGainCompensationConfiguration<AnalogueInputParameterId>>().FirstOrDefault();
            if (ability == null)
            {
                // Build cannot go on without that behaviour, so a missing one ends with an
                // exception instead of returning a parameter.
                throw new ArgumentException();
            }
            return new ResetGainCompensationDeviceParameter<AnalogueInputParameterId>(context, ability);
        }
    }
}
