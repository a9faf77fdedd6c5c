/*
 * Maps GPI output parameter ids to factory types. State maps to a switch, alongside the owner name
 * and local ownership factories that the other ownership-aware tables also use.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System;
    using IODevice.Control;
    using TempestDante.IODevice.Construction;
    using TempestDante.IODevice.Ownership.Control;

    internal sealed class GpiOutputParameterFactoryLookup : ParameterFactoryLookup<GpiOutputParameterId>
    {
        protected override System.Collections.Generic.Dictionary<GpiOutputParameterId, Type> ParameterFactories
        {
            get { return GpiOutputParameterFactoryLookup.Factories; }
        }

        /// <summary>
        /// Adding an id means adding one pair here. Repeating an id makes the initializer's Add
        /// throw during type initialization.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<GpiOutputParameterId, Type> Factories = new System.Collections.Generic.Dictionary<GpiOutputParameterId, Type>
        {
            { GpiOutputParameterId.State, typeof(SwitchParameterFactory) },
            { GpiOutputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { GpiOutputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
        };
    }
}
