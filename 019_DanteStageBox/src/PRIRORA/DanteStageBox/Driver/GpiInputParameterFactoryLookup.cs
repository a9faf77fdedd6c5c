/*
 * Maps the single GPI input parameter id, State, to SwitchParameterFactory through a static table
 * exposed to ParameterFactoryLookup.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System;
    using IODevice.Control;
    using TempestDante.IODevice.Construction;

    internal sealed class GpiInputParameterFactoryLookup : ParameterFactoryLookup<GpiInputParameterId>
    {
        protected override System.Collections.Generic.Dictionary<GpiInputParameterId, Type> ParameterFactories
        {
            get { return GpiInputParameterFactoryLookup.Factories; }
        }

        /// <summary>
        /// Only State is listed, so GPI inputs get no naming or ownership entries, unlike GPI
        /// outputs.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<GpiInputParameterId, Type> Factories = new System.Collections.Generic.Dictionary<GpiInputParameterId, Type>
        {
            { GpiInputParameterId.State, typeof(SwitchParameterFactory) },
        };
    }
}
