/*
 * Maps each device-wide stage box parameter id to the factory type that builds it, and hands that
 * fixed table to the generic lookup base through the ParameterFactories override. MEF exports it
 * as a ParameterFactoryLookup with the Shared policy, so one container creates one instance.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;


namespace DanteStageBox.Driver
{
    [System.ComponentModel.Composition.Export(typeof(ParameterFactoryLookup))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    internal class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceParameterId>
    {
        /// <summary>
        /// Static, so every instance returns the same table. Ids absent here get no entry.
        /// MutedFlag and ClipOverloadFlag use the logical-or factory, whose parameters
        /// StageBoxDriver later feeds with per-channel switches. MuteState uses the multi-switch
        /// factory for those same mute switches.
        /// </summary>
        static readonly Dictionary<DeviceParameterId, Type> factories = new Dictionary<DeviceParameterId, Type>
                                                                                 {
                                                                                     {DeviceParameterId.DeviceName, typeof(StringParameterFactory)}, 
                                                                                     {DeviceParameterId.SignalNatPerNodeForAudio, typeof(IntParameterFactory)}, 
                                                                                     {DeviceParameterId.PlayOutAargenerator, typeof(SwitchParameterFactory)}, 
                                                                                     {DeviceParameterId.MicMutePhantom, typeof(SwitchParameterFactory)}, 
                                                                                     {DeviceParameterId.MutedFlag, typeof(LogicalOrParameterFactory)}, 
                                                                                     {DeviceParameterId.MuteState, typeof(MultiSwitchStateParameterFactory)}, 
                                                                                     {DeviceParameterId.ClipOverloadFlag, typeof(LogicalOrParameterFactory)},
                                                                                 };


        protected override Dictionary<DeviceParameterId, Type> ParameterFactories
        {
            get
            {
                return factories;
            }
        }
    }
}
