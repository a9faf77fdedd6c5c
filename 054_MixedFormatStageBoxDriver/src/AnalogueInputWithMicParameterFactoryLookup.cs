/*
 * Associates each parameter identifier of a mic-capable analogue input with the factory type that
 * builds it. The table is exposed through the overridden ParameterFactories property of the
 * generic ParameterFactoryLookup base. Its fourteen entries cover naming, reset, metering and
 * overload, the ownership entries, and the LED flash flag. They also cover the mic-specific
 * controls for input mode, gain, phantom, pad and buffer size. The static dictionary is created
 * once for the type and shared by all instances.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class AnalogueInputWithMicParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputWithMicParameterId>
    {
        /// <summary>
        /// Three on/off identifiers, Ownership, Phantom and Pad, all use SwitchParameterFactory, so
        /// they are told apart by identifier rather than by factory type. InputMode alone uses a
        /// nested factory named ParameterFactory instead of Factory.
        /// </summary>
        private static readonly Dictionary<AnalogueInputWithMicParameterId, Type> s_parameterFactories =
            new Dictionary<AnalogueInputWithMicParameterId, Type>
                {
                    {AnalogueInputWithMicParameterId.Name1, typeof (StringParameterFactory)},
                    {AnalogueInputWithMicParameterId.Name2, typeof (StringParameterFactory)},
                    {AnalogueInputWithMicParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                    {AnalogueInputWithMicParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                    {AnalogueInputWithMicParameterId.SignalOverload, typeof (SignalOverloadFlagParameterFactory)},
                    {AnalogueInputWithMicParameterId.Ownership, typeof (SwitchParameterFactory)},
                    {
                        AnalogueInputWithMicParameterId.InputMode,
                        typeof (AnalogueInputModeDeviceParameter.ParameterFactory)
                    },
                    {AnalogueInputWithMicParameterId.Gain, typeof (GainParameterFactory)},
                    {AnalogueInputWithMicParameterId.Phantom, typeof (SwitchParameterFactory)},
                    {AnalogueInputWithMicParameterId.Pad, typeof (SwitchParameterFactory)},
                    {AnalogueInputWithMicParameterId.BufferSize, typeof (IntParameterFactory)},
                    {AnalogueInputWithMicParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                    {
                        AnalogueInputWithMicParameterId.LocalOwnershipState,
                        typeof (LocalOwnershipStateDeviceParameter.Factory)
                    },
                    {AnalogueInputWithMicParameterId.LedFlash, typeof (LatchingFlagDeviceParameter.Factory)}
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<AnalogueInputWithMicParameterId, Type> ParameterFactories
        {
            // Returns the shared static table itself.
            get { return s_parameterFactories; }
        }
    }
}
