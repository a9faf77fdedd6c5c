/*
 * Supplies the parameter factory table for diagnostic event parameters by overriding
 * ParameterFactories with one static dictionary that all instances share.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;

namespace DanteStageBox.Driver
{
    ///<summary>
    /// Allows the <see cref="DeviceSite"/> to build its parameters.
    ///</summary>
    sealed class MenuItemHelper : ParameterFactoryLookup<DiagnosticEventParameterId>
    {
        #region InstanceProperties
        /// <summary>
        /// Maps each diagnostic event parameter id to the factory type that builds it; only
        /// DevicePowerCycles is mapped, to an event-count parameter factory.
        /// </summary>
        static readonly Dictionary<DiagnosticEventParameterId, Type> fParameterFactories = new Dictionary<DiagnosticEventParameterId, Type>
                                                            {
                                                                {DiagnosticEventParameterId.DevicePowerCycles, typeof (EventCountDeviceParameter.Factory)},
                                                            };

        protected override Dictionary<DiagnosticEventParameterId, Type> ParameterFactories { get { return fParameterFactories; } }
        #endregion
    }
}
