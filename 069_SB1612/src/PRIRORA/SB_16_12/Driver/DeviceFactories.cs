/*
 * Maps parameter identifiers to the factory types that create their device parameters, with one
 * lookup class for each kind of component: Dante module, digital input, analogue input, analogue
 * output, compensated analogue input, channel switch input and whole device. Each lookup keeps its
 * table in a private static dictionary, built once per type, and hands it out through the
 * overridden ParameterFactories property that the ParameterFactoryLookup base reads. The table
 * values are Type objects, not instances, so one factory type can serve several identifiers. Two
 * audio IO builders produce input and output channel objects for a slot; they differ only in the
 * input channel type, and both build outputs through LineHelper.
 */
using System;
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.SB_16_12.Driver.Construction;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace PRIRORA.SB_16_12.Driver
{
   /// <summary>
   /// Lookup for Dante module parameters; its table has a single entry, so GroupSubscribed is the
   /// only identifier with a factory here.
   /// </summary>
   internal class TreeNodeList : ParameterFactoryLookup<DanteModuleParameterId>
   {
      /// <summary>
      /// Built once in the static initializer. A collection initializer calls Add for each pair, so
      /// a repeated key in any of these tables throws when the type is first used, and that
      /// surfaces as a TypeInitializationException.
      /// </summary>
      private static readonly Dictionary<DanteModuleParameterId, Type> ParameterFactoriesInternal =
         new Dictionary
            <DanteModuleParameterId, Type>()
         {
            {DanteModuleParameterId.GroupSubscribed, typeof (SwitchParameterFactory)},
         };

      /// <summary>
      /// Every instance returns this same static dictionary object, not a copy.
      /// </summary>
      protected override Dictionary<DanteModuleParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }
   }

   /// <summary>
   /// Lookup for digital input parameters. Label and TrimmableName share StringParameterFactory,
   /// and the ownership entries use the same nested factory types as the analogue input and device
   /// tables.
   /// </summary>
   internal sealed class DockingPaneDesigner : ParameterFactoryLookup<DigitalInputParameterId>
   {
      private static readonly Dictionary<DigitalInputParameterId, Type> ParameterFactoriesInternal =
         new Dictionary
            <DigitalInputParameterId, Type>()
               {
                  {DigitalInputParameterId.Label, typeof (StringParameterFactory)},
                  {DigitalInputParameterId.TrimmableName, typeof (StringParameterFactory)},
                  {DigitalInputParameterId.ResetDefaultLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                  {DigitalInputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                  {DigitalInputParameterId.SignalOverloadFlag, typeof (SignalOverloadFlagParameterFactory)},
                  {DigitalInputParameterId.Green, typeof (SwitchParameterFactory)}, 
                  {DigitalInputParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                  {DigitalInputParameterId.LocalOwnershipState, typeof (LocalOwnershipStateDeviceParameter.Factory)}
               };

      protected override Dictionary<DigitalInputParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }
   }

   /// <summary>
   /// Lookup for analogue input parameters, the largest table in this file.
   /// </summary>
   internal sealed class SelectionFactory : ParameterFactoryLookup<AnalogueInputParameterId>
   {
      /// <summary>
      /// Each gain stage appears in two forms: the control form (PreampGainControl,
      /// AmplifierGainControl) maps to GainParameterFactory, while Preamp and Amplifier map to
      /// CompensatedGainParameterFactory, and TrimWithCompensation and Trim map to
      /// CompensatingTrimGainParameterFactory. The two reset entries, ResetGainCompensation and
      /// ResetGainCompensation2, share one factory type, as do the two latched overload flags.
      /// LowPassFilterControl is built by IntParameterFactory in this table.
      /// </summary>
      private static readonly Dictionary<AnalogueInputParameterId, Type> ParameterFactoriesInternal =
         new Dictionary
            <AnalogueInputParameterId, Type>()
         {
            {AnalogueInputParameterId.FactoryName, typeof (StringParameterFactory)},
            {AnalogueInputParameterId.Label, typeof (StringParameterFactory)},
            {AnalogueInputParameterId.ResetDefaultLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
            {AnalogueInputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
            {AnalogueInputParameterId.SignalOverloadFlag, typeof (SignalOverloadFlagParameterFactory)},
            {AnalogueInputParameterId.PhantomPowerEnable, typeof (SwitchParameterFactory)},
            {AnalogueInputParameterId.IAmpMode, typeof (AnalogueInputModeDeviceParameter.ParameterFactory)},
            {AnalogueInputParameterId.PreampGainControl, typeof (GainParameterFactory)},
            {AnalogueInputParameterId.AmplifierGainControl, typeof (GainParameterFactory)},
            {AnalogueInputParameterId.DigitalTrimGainControl, typeof (SwitchParameterFactory)},
            {AnalogueInputParameterId.InvertPhaseButton, typeof (SwitchParameterFactory)},
            {AnalogueInputParameterId.LowPassFilterControl, typeof (IntParameterFactory)},
            {AnalogueInputParameterId.High, typeof (SwitchParameterFactory)},
            {AnalogueInputParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
            {AnalogueInputParameterId.LocalOwnershipState, typeof (LocalOwnershipStateDeviceParameter.Factory)},
            {AnalogueInputParameterId.Preamp, typeof (CompensatedGainParameterFactory)},
            {AnalogueInputParameterId.TrimWithCompensation, typeof (CompensatingTrimGainParameterFactory)},
            {AnalogueInputParameterId.ResetGainCompensation, typeof (ResetGainCompensationDeviceParameterFactory)},
            {AnalogueInputParameterId.Amplifier, typeof (CompensatedGainParameterFactory)},
            {AnalogueInputParameterId.Trim, typeof (CompensatingTrimGainParameterFactory)},
            {AnalogueInputParameterId.ResetGainCompensation2, typeof (ResetGainCompensationDeviceParameterFactory)},
            {AnalogueInputParameterId.LatchedOverloadFlag, typeof (LatchingFlagDeviceParameter.Factory)},
            {AnalogueInputParameterId.LatchedPhantomPowerOverloadFlag, typeof (LatchingFlagDeviceParameter.Factory)},
         };

      protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }
   }

   /// <summary>
   /// Lookup for analogue output parameters. It covers naming, label reset, metering, the overload
   /// flag and Green, and has no gain or ownership entries.
   /// </summary>
   internal sealed class BuilderType : ParameterFactoryLookup<AnalogueOutputParameterId>
   {
      private static readonly Dictionary<AnalogueOutputParameterId, Type> ParameterFactoriesInternal =
         new Dictionary
            <AnalogueOutputParameterId, Type>()
         {
            {AnalogueOutputParameterId.FactoryName, typeof (StringParameterFactory)},
            {AnalogueOutputParameterId.Label, typeof (StringParameterFactory)},
            {AnalogueOutputParameterId.ResetDefaultLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
            {AnalogueOutputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
            {AnalogueOutputParameterId.SignalOverloadFlag, typeof (SignalOverloadFlagParameterFactory)},
            {AnalogueOutputParameterId.Green, typeof (SwitchParameterFactory)}
         };

      protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }
   }

   /// <summary>
   /// Lookup for compensated analogue input parameters. It repeats most analogue input identifiers
   /// under its own enum but maps some to other factories: LowPassFilterControl to
   /// SwitchParameterFactory and Amplifier to GainParameterFactory, where the analogue input table
   /// uses IntParameterFactory and CompensatedGainParameterFactory. Trim maps to
   /// CompensatedGainParameterFactory, and there are no reset-compensation entries. Gain and
   /// OverloadFlag have entries only in this table.
   /// </summary>
   internal sealed class ConfigType : ParameterFactoryLookup<CompensatedAnalogueInputParameterId>
   {
      private static readonly Dictionary<CompensatedAnalogueInputParameterId, Type> ParameterFactoriesInternal =
     new Dictionary
        <CompensatedAnalogueInputParameterId, Type>()
     {
            {CompensatedAnalogueInputParameterId.FactoryName, typeof (StringParameterFactory)},
            {CompensatedAnalogueInputParameterId.Label, typeof (StringParameterFactory)},
            {CompensatedAnalogueInputParameterId.ResetDefaultLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
            {CompensatedAnalogueInputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
            {CompensatedAnalogueInputParameterId.SignalOverloadFlag, typeof (SignalOverloadFlagParameterFactory)},
            {CompensatedAnalogueInputParameterId.PhantomPowerEnable, typeof (SwitchParameterFactory)},
            {CompensatedAnalogueInputParameterId.IAmpMode, typeof (AnalogueInputModeDeviceParameter.ParameterFactory)},
            {CompensatedAnalogueInputParameterId.PreampGainControl, typeof (GainParameterFactory)},
            {CompensatedAnalogueInputParameterId.AmplifierGainControl, typeof (GainParameterFactory)},
            {CompensatedAnalogueInputParameterId.DigitalTrimGainControl, typeof (SwitchParameterFactory)},
            {CompensatedAnalogueInputParameterId.InvertPhaseButton, typeof (SwitchParameterFactory)},
            {CompensatedAnalogueInputParameterId.LowPassFilterControl, typeof (SwitchParameterFactory)},
            {CompensatedAnalogueInputParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
            {CompensatedAnalogueInputParameterId.LocalOwnershipState, typeof (LocalOwnershipStateDeviceParameter.Factory)},
            {CompensatedAnalogueInputParameterId.Preamp, typeof (CompensatedGainParameterFactory)},
            {CompensatedAnalogueInputParameterId.Amplifier, typeof (GainParameterFactory)},
            {CompensatedAnalogueInputParameterId.Trim, typeof (CompensatedGainParameterFactory)},
            {CompensatedAnalogueInputParameterId.Gain, typeof (GainParameterFactory)},
            {CompensatedAnalogueInputParameterId.OverloadFlag, typeof (LatchingFlagDeviceParameter.Factory)}
     };



      protected override Dictionary<CompensatedAnalogueInputParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }
   }

   /// <summary>
   /// Lookup for channel switch inputs, whose only parameter with a factory is Switch.
   /// </summary>
   internal sealed class ProcessFactory : ParameterFactoryLookup<ChannelSwitchInputParameterId>
   {
      private static readonly Dictionary<ChannelSwitchInputParameterId, Type> ParameterFactoriesInternal =
         new Dictionary
            <ChannelSwitchInputParameterId, Type>()
         {
            {ChannelSwitchInputParameterId.Switch, typeof (SwitchParameterFactory)},
         };

      protected override Dictionary<ChannelSwitchInputParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }
   }

   /// <summary>
   /// Audio IO builder whose inputs are TreeNodeInvoker channels and whose outputs are LineHelper
   /// channels.
   /// </summary>
   internal sealed class ContextAttribute : AudioDeviceIOBuilder<TreeNodeInvoker, LineHelper>
   {
      protected override IEnumerable<TreeNodeInvoker> BuildInputChannels(Slot slot)
      {
         // Passes the slot and the builder's inherited InputCount to the channel type's static
         // PublishImage, so the number of channels produced follows the count set on the builder.
         return TreeNodeInvoker.PublishImage(slot, InputCount);
      }

      protected override IEnumerable<LineHelper> BuildOutputChannels(Slot slot)
      {
         return LineHelper.PublishImage(slot, OutputCount);
      }
   }

   /// <summary>
   /// Works the same way as ContextAttribute, except that its inputs are SymbolTable channels.
   /// </summary>
   internal sealed class DomainSettings : AudioDeviceIOBuilder<SymbolTable, LineHelper>
   {
      protected override IEnumerable<SymbolTable> BuildInputChannels(Slot slot)
      {
         return SymbolTable.PublishImage(slot, InputCount);
      }

      protected override IEnumerable<LineHelper> BuildOutputChannels(Slot slot)
      {
         return LineHelper.PublishImage(slot, OutputCount);
      }
   }

   /// <summary>
   /// Device-wide parameter lookup. It has SerialNumber as an int, two entries each for
   /// LogicalOrParameterFactory and MultiSwitchStateParameterFactory, ownership name and state,
   /// three domain-ownership actions, a word-clock switch and a macro that resets all input labels.
   /// </summary>
   internal class FunctionService : ParameterFactoryLookup<DeviceParameterId>
   {
      private static readonly Dictionary<DeviceParameterId, Type> ParameterFactoriesInternal =
         new Dictionary
            <DeviceParameterId, Type>()
               {
                  {DeviceParameterId.SerialNumber, typeof (IntParameterFactory)},
                  {DeviceParameterId.HighLowDetected, typeof (LogicalOrParameterFactory)},
                  {DeviceParameterId.CardLoad, typeof (MultiSwitchStateParameterFactory)},
                  {DeviceParameterId.PhantomPowerOverload, typeof (LogicalOrParameterFactory)},
                  {DeviceParameterId.CardLoadOc, typeof (MultiSwitchStateParameterFactory)},

                  {DeviceParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                  {DeviceParameterId.LocalOwnershipState, typeof (LocalOwnershipStateDeviceParameter.Factory)},
                  {DeviceParameterId.OwnAllUnownedDomains, typeof (OwnAllUnownedDomainsDeviceParameter.Factory)},
                  {DeviceParameterId.OwnOrTakeAllDomains, typeof (OwnOrTakeAllDomainsDeviceParameter.Factory)},
                  {DeviceParameterId.ReleaseAllOwnedDomains, typeof (ReleaseAllOwnedDomainsDeviceParameter.Factory)},   

                  {DeviceParameterId.SyncWordClockExtImp, typeof (SwitchParameterFactory)},

                  {DeviceParameterId.ResetAllInputLabels, typeof (ResetDeviceMacroDeviceParameter.Factory)}

               };

      protected override Dictionary<DeviceParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }

   }
}
