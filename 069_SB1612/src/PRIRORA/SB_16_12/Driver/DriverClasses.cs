/*
 * Supplies the driver-side pieces for a device and its subcomponents: a lookup for
 * CompensatedDeviceParameterId and one for diagnostic events, in the same static-table style as
 * the other lookups; builders that create diagnostic events, channel switch inputs and Dante
 * modules; a generic driver factory base; and an abstract driver that ties these together. The
 * driver creates a local ownership enforcer in its constructor, supplies QueueHelper for AES
 * channels and DeviceQueue for diagnostic events, and in BuildAndRegisterMiscIO attaches Dante
 * modules under SubHostId.Eight and then channel switch inputs under SubHostId.Seven. Each switch
 * input is bound to the ownership state parameter that a subclass returns from ConnectActivity.
 * Disposal releases the enforcer before the base driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_16_12.Driver
{
   /// <summary>
   /// Compared with the device lookup in DeviceFactories.cs, this table has no card-load,
   /// domain-ownership action or label-reset entries, and it adds SyncIndicator as a switch.
   /// </summary>
   internal class BitmapInvoker : ParameterFactoryLookup<CompensatedDeviceParameterId>
   {
      private static readonly Dictionary<CompensatedDeviceParameterId, Type> ParameterFactoriesInternal =
         new Dictionary
            <CompensatedDeviceParameterId, Type>()
               {
                  {CompensatedDeviceParameterId.SerialNumber, typeof (IntParameterFactory)},
                  {CompensatedDeviceParameterId.HighLowDetected, typeof (LogicalOrParameterFactory)},
                  {CompensatedDeviceParameterId.PhantomPowerOverload, typeof (LogicalOrParameterFactory)},

                  {CompensatedDeviceParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                  {CompensatedDeviceParameterId.LocalOwnershipState, typeof (LocalOwnershipStateDeviceParameter.Factory)},
                  {CompensatedDeviceParameterId.SyncIndicator, typeof (SwitchParameterFactory)},
               };

      protected override Dictionary<CompensatedDeviceParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }
   }

   internal sealed class ConditionFactory : ParameterFactoryLookup<DiagnosticEventParameterId>
   {
      private static readonly Dictionary<DiagnosticEventParameterId, Type> ParameterFactoriesInternal =
         new Dictionary
            <DiagnosticEventParameterId, Type>()
         {
                  {DiagnosticEventParameterId.Local, typeof (EventCountDeviceParameter.Factory)},
         };

      protected override Dictionary<DiagnosticEventParameterId, Type> ParameterFactories
      {
         get { return ParameterFactoriesInternal; }
      }
   }

   /// <summary>
   /// Builds one DiagnosticEvent per event id for the given slot; MenuItemQueue returns this
   /// builder from GetDiagnosticEventsBuilder.
   /// </summary>
   internal sealed class DeviceQueue : DiagnosticEventsBuilder<DiagnosticEvent>
   {
      protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
      {
         return new DiagnosticEvent(eventId, slot);
      }
   }

   internal sealed class EmulatorEditor : SourceDeviceIOBuilder<ChannelSwitchInput>
   {
      protected override ChannelSwitchInput BuildOne(Slot slot, int number)
      {
         return new ChannelSwitchInput(slot, number);
      }
   }

   /// <summary>
   /// Abstract driver factory that stores the classification passed to its constructor and reports
   /// its type argument TDriver as DeviceType, so a subclass fixes both through its base call and
   /// its type argument.
   /// </summary>
   internal abstract class FunctionEditor<TDriver> : DeviceDriverFactory
   {
      private readonly DanteDeviceClassification deviceType;
      protected FunctionEditor(DanteDeviceClassification deviceType)
      {
         this.deviceType = deviceType;
      }

      public override DanteDeviceClassification DeviceClassification
      {
         get { return this.deviceType; }
      }

      public override Type DeviceType
      {
         get
         {
            return typeof(TDriver);
         }
      }
   }

   internal sealed class IconStream : SourceDeviceIOBuilder<DanteModule>
   {
      protected override DanteModule BuildOne(Slot slot, int number)
      {
         return new DanteModule(slot, number);
      }
   }

   internal abstract class MenuItemQueue<TParameterId> : DanteDeviceDriver<TParameterId>, IOwnable
        where TParameterId : struct
   {
      private readonly LocalOwnershipEnforcer<TParameterId> localOwnershipEnforcer;

      protected abstract LocalOwnershipStateDeviceParameter ConnectActivity();

      /// <summary>
      /// The enforcer is assigned before FinishInit is called, so it already exists for the rest of
      /// initialisation.
      /// </summary>
      protected MenuItemQueue(IHostsDevices host, ushort id) : base(host, id)
      {
         localOwnershipEnforcer = this.BuildLocalOwnershipEnforcer();
         FinishInit();
      }

      /// <summary>
      /// Explicit interface implementation: the context can be reached only through an IOwnable
      /// reference, and it comes straight from the enforcer.
      /// </summary>
      IOwnershipContext IOwnable.OwnershipContext
      {
         get { return this.localOwnershipEnforcer.OwnershipContext; }
      }

      protected override AudioDeviceIOBuilder GetAesChannelsBuilder()
      {
         return new QueueHelper();
      }

      protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
      {
         return new DeviceQueue();
      }

      private void BuildChannelSwitchInputs()
      {
         // Integer division halves the specification's AES input count: 16 gives 8 switch inputs,
         // while 1 gives 0 and nothing is built.
         ushort count = (ushort)(SB_16_12_SpecificationAttribute.GetValue<ushort>(this, specification => specification.AesInputCount) / 2);


         if (count != 0)
         {
            var channelSwitchBuilder = new EmulatorEditor();

            channelSwitchBuilder.Count = count;
            // Count is set before the using block, and the using disposes the builder even if
            // building or attaching throws.
            using (channelSwitchBuilder)
            {
               DeviceIOCollection collection = this.BuildAndAttachDeviceIOCollection(SubHostId.Seven, channelSwitchBuilder);
               // ConnectActivity is called once, and that same ownership state parameter is passed
               // to the enforcer of every switch input.
               LocalOwnershipStateDeviceParameter ownershipState = ConnectActivity();
               collection.Inputs.Cast<ChannelSwitchInput>().ForEach(input => input.BuildLocalOwnershipEnforcer(ownershipState));
            }
         }
      }

      private void BuildDanteModules()
      {
         ushort count = SB_16_12_SpecificationAttribute.GetValue<ushort>(this, specification => specification.DanteModuleCount);
         if (count != 0)
         {
            var danteModuleBuilder = new IconStream();
            danteModuleBuilder.Count = count;
            using (danteModuleBuilder)
            {
               this.BuildAndAttachDeviceIOCollection(SubHostId.Eight, danteModuleBuilder);
            }
         }
      }

      /// <summary>
      /// Dante modules are built and attached before the channel switch inputs.
      /// </summary>
      protected override void BuildAndRegisterMiscIO()
      {
         BuildDanteModules();
         BuildChannelSwitchInputs();
      }

      /// <summary>
      /// Only SubHostId.One gets a local name here; every other id falls through to the base.
      /// </summary>
      protected override string NameFromSubHostId(SubHostId subHostId)
      {
         if (subHostId == SubHostId.One)
         {
            return "Analogue";
         }
         else
         {
            return base.NameFromSubHostId(subHostId);
         }
      }

      public override IProvidesAudioChannelDrivers GetInputAudioChannelDrivers()
      {
         return new InputAudioChannelDriversProvider(this);
      }

      public override IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers()
      {
         return new OutputAudioChannelDriversProvider(this);
      }

      /// <summary>
      /// Each read creates new provider objects. Concat and Cast are deferred, so the channels are
      /// gathered and cast to IMeterable only when the result is enumerated, with inputs ahead of
      /// outputs.
      /// </summary>
      public override IEnumerable<IMeterable> MeteredComponents
      {
         get
         {
            return
               this.GetInputAudioChannelDrivers().RoutingMappedChannels.Concat(
                  this.GetOutputAudioChannelDrivers().RoutingMappedChannels).Cast<IMeterable>();
         }
      }

      /// <summary>
      /// The finally block makes base.Dispose run even when disposing the enforcer throws; when
      /// disposing is false, only the base runs.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         try
         {
            if (disposing)
            {
               this.localOwnershipEnforcer.Dispose();
            }
         }
         finally
         {
            base.Dispose(disposing);
         }
      }
   }

   /// <summary>
   /// AES channel builder returned by MenuItemQueue: ProcessStack inputs and ServerContext outputs,
   /// each built through that type's PublishImage with the builder's counts.
   /// </summary>
   internal sealed class QueueHelper : AudioDeviceIOBuilder<ProcessStack, ServerContext>
   {
      protected override IEnumerable<ProcessStack> BuildInputChannels(Slot slot)
      {
         return ProcessStack.PublishImage(slot, InputCount);
      }

      protected override IEnumerable<ServerContext> BuildOutputChannels(Slot slot)
      {
         return ServerContext.PublishImage(slot, OutputCount);
      }
   }
}
