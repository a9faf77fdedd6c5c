/*
 * Maps the seven AnalogueOutputParameterId values to factory types for analogue output channels:
 * label, subscribed channel, label reset, meter, overload flag, solo and mute. Unlike the input
 * tables, it has no ownership, gain or mode entries.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    internal sealed class DockingPaneAttribute : ParameterFactoryLookup<AnalogueOutputParameterId> 
    {
        /// <summary>
        /// Label and SubscribedChannel share StringParameterFactory, and Soloed and Mute share
        /// SwitchParameterFactory. A key added twice makes the static initializer throw the first
        /// time the class is used.
        /// </summary>
        private static readonly Dictionary<AnalogueOutputParameterId, Type> captionList
            = new Dictionary<AnalogueOutputParameterId, Type>
              {
                  {
                      AnalogueOutputParameterId.Label,
                      typeof(StringParameterFactory)
                  },
                  {
                      AnalogueOutputParameterId.SubscribedChannel,
                      typeof(StringParameterFactory)
                  },
                  {
                      AnalogueOutputParameterId.ResetLabel,
                      typeof(ResetLabelMacroDeviceParameter.Factory)
                  },
                  {
                      AnalogueOutputParameterId.Meter,
                      typeof(MeterSlotParameterFactory)
                  },
                  {
                      AnalogueOutputParameterId.SignalOverload,
                      typeof(SignalOverloadFlagParameterFactory)
                  },
                  {
                      AnalogueOutputParameterId.Soloed,
                      typeof(SwitchParameterFactory)
                  },
                  {
                      AnalogueOutputParameterId.Mute,
                      typeof(SwitchParameterFactory)
                  }
              };

        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories
        {
            // Hands out the shared static table itself, so all instances see the same seven
            // entries.
            get { return captionList; }
        }
    }
}
