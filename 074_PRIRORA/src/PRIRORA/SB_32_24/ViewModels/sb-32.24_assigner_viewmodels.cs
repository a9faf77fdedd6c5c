/*
 * Defines the assigner view models for the SB 32.24 Dante I/O device in two variants, A and B, and
 * the attributes that tie each control property to a device parameter id. A classification handler
 * per variant builds the matching device view model on request. Each device view model builds its
 * whole tree of children in its constructor: the shared abstract base first adds fans, PSUs and
 * temperature sensors, then the variant adds its own ownership, operating level and channel
 * components. Child properties carry AssignableComponent or typed control attributes that give a
 * name and parameter id, and the classes carry scope prefix and regularity attributes alongside
 * them.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
   /// <summary>
   /// One analogue output channel with six controls. Each control is created once in the
   /// constructor, and the private setters keep that set fixed afterwards.
   /// </summary>
   [ScopeNamePrefix("AnalogueOutput.")]
   public class AnalogueOutputChannelViewModel : 
   global::PRIRORA.UIFramework.Assigner.
                      ContainerViewModel, global::PRIRORA.TempestDante.IODevice.ViewModels.IOutputChannelVm, global::PRIRORA.TempestDante.IODevice.ViewModels.IChannelVm {
      public AnalogueOutputChannelViewModel() {
         // Array elements are evaluated left to right, so each property is assigned and then
         // registered with the base container in the listed order.
         base.AddChildren(new global::PRIRORA.UIFramework.ViewModel[] {
            Name = new global::PRIRORA.UIFramework.Assigner.LabelDisplayViewModel(),
            Label = new global::PRIRORA.UIFramework.Assigner.ValueDisplayStringViewModel(),
            ResetLabel = new global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel(),
            SignalLevel = new global::PRIRORA.UIFramework.Assigner.MeterViewModel(),
            SignalLevelClipFlag = new global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel(),
            Mute = new global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel() });
      }
      /// <summary>
      /// Never assigned here, so it keeps its default of 0 until the creator of the channel sets
      /// it.
      /// </summary>
      [ScopeIndexSpecifierProperty]
      public int ChannelNumber { get; set; }
      /// <summary>
      /// Each control attribute pairs a child with a name and an AnalogueOutputParameterId. The
      /// names need not match the ids: SignalLevel maps to MeterState and SignalLevelClipFlag to
      /// SignalPresent.
      /// </summary>
      [global::SB_32_24.ViewModels.AnalogueOutputControl("Name", AnalogueOutputParameterId.Name)]
      public global::PRIRORA.UIFramework.Assigner.LabelDisplayViewModel Name { get; private set; }
      [global::SB_32_24.ViewModels.AnalogueOutputControl("Label", AnalogueOutputParameterId.LocalLabel)]
      public global::PRIRORA.UIFramework.Assigner.ValueDisplayStringViewModel Label { get; private set; }
      [global::SB_32_24.ViewModels.AnalogueOutputControl("ResetLabel", AnalogueOutputParameterId.ResetLabel)]
      public global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel ResetLabel { get; private set; }
      [global::SB_32_24.ViewModels.AnalogueOutputControl("SignalLevel", AnalogueOutputParameterId.MeterState)]
      public global::PRIRORA.UIFramework.Assigner.MeterViewModel SignalLevel { get; private set; }
      [global::SB_32_24.ViewModels.AnalogueOutputControl("SignalLevelClipFlag", AnalogueOutputParameterId.SignalPresent)]
      public global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }
      [global::SB_32_24.ViewModels.AnalogueOutputControl("Mute", AnalogueOutputParameterId.Mute)]
      public global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel Mute { get; private set; }
   }
}

namespace PRIRORA.SB_32_24.ViewModels
{
   using TempestDante.IODevice.ViewModels;

   public sealed class OperatingLevelViewModel: 
   global::PRIRORA.UIFramework.Assigner.
                        ContainerViewModel, global::PRIRORA.TempestDante.IODevice.ViewModels.IOperatingLevel {
      /// <summary>
      /// Built in the constructor and never replaced. The read-only wrapper stops consumers from
      /// adding or removing values through this property.
      /// </summary>
      readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<int> supportedValues;
      public OperatingLevelViewModel() {
         // The ObservableCollection constructor copies the items of OperatingLevels.Values, so
         // later changes to that source do not show up in SupportedValues.
         supportedValues = new System.Collections.ObjectModel.ReadOnlyObservableCollection<int>(new
                                                                                                    System.Collections.ObjectModel.ObservableCollection<int>(OperatingLevels.Values));
         base.AddChildren(new global::PRIRORA.UIFramework.ViewModel[] {
            Value = new global::PRIRORA.UIFramework.Assigner.RealAsIntAssignerControlViewModel() });
      }
      public System.Collections.ObjectModel.ReadOnlyObservableCollection<int> SupportedValues {
         get { return supportedValues; }
      }
      [global::SB_32_24.ViewModels.DeviceControl("OperatingLevelValue", DeviceParameterId.DigitalInputCount)]
      public global::PRIRORA.UIFramework.Assigner.RealAsIntAssignerControlViewModel Value { get; private set; }
   }
}

namespace PRIRORA.SB_32_24.ViewModels
{
   using NetworkTypes.IODevice;

   /// <summary>
   /// The classification string matches the one on SB_32_24_A_ViewModel. This handler builds the
   /// device view model for that classification.
   /// </summary>
   [DeviceClassification("SB 32.24", false)]
   public sealed class SB_32_24_A_ClassificationHandler: 
   global::PRIRORA.TempestDante.IODevice.ViewModels.
     DanteDeviceClassificationsHandler {
      /// <summary>
      /// Returns a fresh view model on every call, with no caching.
      /// </summary>
      protected override global::PRIRORA.TempestDante.IODevice.ViewModels.DanteDeviceViewModel BuildDanteDeviceViewModel() {
         return new SB_32_24_A_ViewModel();
      }
   }
}

namespace PRIRORA.SB_32_24.ViewModels
{
   using UIFramework;
   using UIFramework.Assigner.Annotations;
   using NetworkTypes.IODevice;

   [ScopeNamePrefix("NetIoSB3224A.")]
   [DeviceClassification("SB 32.24", false)]
   [ScopeRegularity(NetworkTypes.AssignerRegularity.PerRemoteIODevice)]
   public class SB_32_24_A_ViewModel : 
   SB_32_24_ViewModel, 
                 global::PRIRORA.TempestDante.IODevice.ViewModels.IOwnable, global::System.ComponentModel.INotifyPropertyChanged, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasChannels, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasAesChannels, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasChannelSwitches, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasOperatingLevel, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasDanteModules, global::PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device.IHasSrcOnSecondDanteModule, global::PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device.IHasRecalibrateAll, global::PRIRORA.TempestDante.IODevice.ViewModels.IResettable {
      /// <summary>
      /// Fixes the A layout: 32 analogue inputs, 16 output rows, 8 output columns, 8 digital
      /// channels, 2 channels per Dante module and 4 channel switches. Base (2, 2, 1) adds 2 fans,
      /// 2 PSUs and 1 temperature sensor.
      /// </summary>
      public SB_32_24_A_ViewModel() : this(32, 16, 8, 8, 2, 4) {
      }
      SB_32_24_A_ViewModel(int analogueInputChannels, int analogueOutputRows, int analogueOutputColumns,
                           int digitalChannels, int channelsPerDanteModule, int channelSwitches):
         base(2, 2, 1){
         // Order matters here. ChannelSwitches must be assigned before the
         // DigitalChannelsViewModel is built, because that object receives ChannelSwitches; moving
         // it earlier would pass null. Each assignment's value has the property's interface type,
         // so the "as" cast turns it back into the concrete class. That class is the type the
         // ViewModel array element needs.
         base.AddChildren(new UIFramework.ViewModel[] {
            (OperatingLevel = new OperatingLevelViewModel()) as OperatingLevelViewModel,
            (Ownership = new DeviceOwnershipViewModel()) as DeviceOwnershipViewModel,
            (ChannelSwitches = new ChannelSwitchesViewModel(channelSwitches)) as ChannelSwitchesViewModel,
            ChannelSwitchesEnabled = new global::PRIRORA.UIFramework.Assigner.LedAssignerControlViewModel(),
            (Channels = new ChannelsViewModel(analogueInputChannels, analogueOutputRows)) as ChannelsViewModel,
            (AesChannels = new 
                                DigitalChannelsViewModel(analogueOutputColumns, digitalChannels, ChannelSwitches)) as DigitalChannelsViewModel,
            (DanteModules = new DanteModulesViewModel(channelsPerDanteModule)) as DanteModulesViewModel,
            RecalibrateAll = new global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel(),
            Reset = new global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel() });
      }
      /// <summary>
      /// Derived from the base Index plus one, so an Index of 0 gives Regular 1. It changes
      /// whenever Index does.
      /// </summary>
      [ScopeRegularSpecifierProperty]
      public int Regular { get { return Index + 1; } }
      [AssignableComponent("OperatingLevel")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IOperatingLevel OperatingLevel { get; private set; }
      [AssignableComponent("Ownership")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IOwnership Ownership { get; private set; }
      [AssignableComponent("Channels")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IChannelsVm Channels { get; private set; }
      [AssignableComponent("AesChannels")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IAesChannelsVm AesChannels { get; private set; }
      [AssignableComponent("ChannelSwitches")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IChannelSwitchesVm ChannelSwitches { get; private set; }
      [global::SB_32_24.ViewModels.DeviceControl("ChannelSwitchesEnabled", DeviceParameterId.SamplingRate)]
      public global::PRIRORA.UIFramework.Assigner.LedAssignerControlViewModel ChannelSwitchesEnabled { get; 
                                                                                            private set; }
      [AssignableComponent("DanteModules")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IDanteModulesVm DanteModules { get; private set; }
      [global::SB_32_24.ViewModels.DeviceControl("RecalibrateAll", DeviceParameterId.GainCompensationDirectionSelect)]
      public global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel RecalibrateAll { get; 
                                                                                                  private set; }
      /// <summary>
      /// Uses AssignableControlAttribute directly rather than the DeviceControl wrapper. Both reach
      /// the same base constructor with a null third argument.
      /// </summary>
      [AssignableControl("DeviceReset", DeviceParameterId.ResetAllLabels, null)]
      public global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel Reset {
         get; 
         private set; }
      /// <summary>
      /// Has no stored state. Each read looks up the second Dante module (index 1) and returns its
      /// SrcEnabled control. The null-conditional operator yields null when that module does not
      /// implement IDanteModuleWithSrcVm.
      /// </summary>
      public global::PRIRORA.UIFramework.Assigner.LedSwitchAssignerControlViewModel SrcOnSecondDanteModuleEnabled {
         get {
            return (DanteModules.Modules[1] as global::PRIRORA.TempestDante.IODevice.ViewModels.IDanteModuleWithSrcVm)?.SrcEnabled;}}
      /// <summary>
      /// Display name of the A variant. The B variant overrides this with "SB 32.24 (Comp)", which
      /// tells the two apart.
      /// </summary>
      protected override string UserFriendlyClassification {
         get { return "SB 32.24"; }
      }
   }
}

namespace PRIRORA.SB_32_24.ViewModels
{
   using NetworkTypes.IODevice;

   /// <summary>
   /// Handles the "SB 32.24 B" classification and builds a fresh SB_32_24_B_ViewModel on each call.
   /// </summary>
   [DeviceClassification("SB 32.24 B", false)]
   public sealed class SB_32_24_B_ClassificationHandler: 
   global::PRIRORA.TempestDante.IODevice.ViewModels.
     DanteDeviceClassificationsHandler {
      protected override global::PRIRORA.TempestDante.IODevice.ViewModels.DanteDeviceViewModel BuildDanteDeviceViewModel() {
         return new SB_32_24_B_ViewModel();
      }
   }
}

namespace PRIRORA.SB_32_24.ViewModels
{
   using UIFramework;
   using UIFramework.Assigner.Annotations;
   using NetworkTypes.IODevice;

   /// <summary>
   /// The B variant exposes only ownership, operating level and channels, using their compensated
   /// forms. It implements far fewer device interfaces than the A variant.
   /// </summary>
   [DeviceClassification("SB 32.24 B", false)]
   [ScopeNamePrefix("NetIoSB3224B.")]
   [ScopeRegularity(NetworkTypes.AssignerRegularity.PerRemoteIODevice)]
   public class SB_32_24_B_ViewModel : 
   SB_32_24_ViewModel, 
                 global::PRIRORA.TempestDante.IODevice.ViewModels.IOwnable, global::System.ComponentModel.INotifyPropertyChanged, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasChannels, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasOperatingLevel {
      /// <summary>
      /// The B layout has 32 analogue inputs. It shares the same base counts of 2 fans, 2 PSUs and
      /// 1 temperature sensor.
      /// </summary>
      public SB_32_24_B_ViewModel() : this(32) {
      }
      SB_32_24_B_ViewModel(int analogueInputChannels): base(2, 2, 1) {
         // As in the A variant, each assignment is cast back to its concrete compensated class so
         // it fits the ViewModel array. The children register in the listed order after the base's
         // hardware children.
         base.AddChildren(new UIFramework.ViewModel[] {
            (OperatingLevel = new CompensatedOperatingLevelViewModel()) as CompensatedOperatingLevelViewModel,
            (Ownership = new CompensatedDeviceOwnershipViewModel()) as CompensatedDeviceOwnershipViewModel,
            (Channels = new CompensatedChannelsViewModel(
                                                                                 analogueInputChannels)) as CompensatedChannelsViewModel });
      }
      [ScopeRegularSpecifierProperty]
      public int Regular { get { return Index + 1; } }
      [AssignableComponent("OperatingLevel")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IOperatingLevel OperatingLevel { get; private set; }
      [AssignableComponent("Ownership")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IOwnership Ownership { get; private set; }
      [AssignableComponent("Channels")]
      public global::PRIRORA.TempestDante.IODevice.ViewModels.IChannelsVm Channels { get; private set; }
      protected override string UserFriendlyClassification {
         get { return "SB 32.24 (Comp)"; }
      }
   }
}

namespace PRIRORA.SB_32_24.ViewModels
{
   using System.Collections.ObjectModel;
   using TempestDante.IODevice.ViewModels;

   /// <summary>
   /// Shared base for both variants, holding the fan, PSU and temperature sensor collections. Its
   /// constructor runs before the derived constructor's AddChildren, so these collections become
   /// children first.
   /// </summary>
   public abstract class SB_32_24_ViewModel: 
   global::PRIRORA.TempestDante.IODevice.ViewModels.
                        DanteDeviceViewModel, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasFans, global::PRIRORA.TempestDante.IODevice.ViewModels.IHasPsus{
      /// <summary>
      /// Each count is passed to BuildCollection with a factory that stamps the given number onto a
      /// new item. For the values both variants pass, that yields 2 fans, 2 PSUs and 1 temperature
      /// sensor.
      /// </summary>
      protected SB_32_24_ViewModel(int fanCount, int psuCount, int temperatureSensorCount) {
         Fans = BuildCollection(fanCount, number => new FanViewModel {Number=number});
         Psus = BuildCollection(psuCount, number => new PsuViewModel {Number=number});
         TemperatureSensors = BuildCollection(temperatureSensorCount, number => new TemperatureSensorViewModel {
            Number = number});
         // Fans, then PSUs, then sensors are added as children. Each collection is assigned above
         // before being added, so none of them is null here.
         base.AddChildren(Fans);
         base.AddChildren(Psus);
         base.AddChildren(TemperatureSensors);
      }
      [AssignableComponent("Fans")]
      public ReadOnlyObservableCollection<FanViewModel> Fans { get; private set; }
      [AssignableComponent("PSUs")]
      public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }
      [AssignableComponent("Temperatures")]
      public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors {
         get; private set;
      }
   }
}

namespace SB_32_24.ViewModels
{
   using PRIRORA.UIFramework.Assigner.Annotations;
   using PRIRORA.SB_32_24;

   /// <summary>
   /// Each attribute here only narrows the parameter-id type to one enum and passes it to
   /// AssignableControlAttribute with a null third argument. This lets a property declare, for
   /// example, an AnalogueInputParameterId without giving the base arguments by hand.
   /// </summary>
   internal class AnalogueInputControlAttribute : AssignableControlAttribute {
      public AnalogueInputControlAttribute(string name, AnalogueInputParameterId param):
         base(name, param, null){
      }
   }
   internal class AnalogueOutputControlAttribute: AssignableControlAttribute {
      public AnalogueOutputControlAttribute(string name, AnalogueOutputParameterId param):
         base(name, param, null){
      }
   }
   internal class ChannelSwitchInputControlAttribute: AssignableControlAttribute {
      public ChannelSwitchInputControlAttribute(string name, ChannelSwitchInputParameterId param):
         base(name, param, null){
      }
   }
   /// <summary>
   /// Sealed, like CompensatedDeviceControlAttribute below, unlike most of the other wrappers here.
   /// </summary>
   internal sealed class CompensatedAnalogueInputControlAttribute: AssignableControlAttribute {
      public CompensatedAnalogueInputControlAttribute(string name, CompensatedAnalogueInputParameterId param):
         base(name, param, null){
      }
   }
   internal sealed class CompensatedDeviceControlAttribute: AssignableControlAttribute {
      public CompensatedDeviceControlAttribute(string name, CompensatedDeviceParameterId param):
         base(name, param, null){
      }
   }
   internal class DanteModuleControlAttribute: AssignableControlAttribute {
      public DanteModuleControlAttribute(string name, DanteModuleParameterId param): base(name, param, null){}
   }
   internal class DanteModuleWithSrcControlAttribute: AssignableControlAttribute {
      public DanteModuleWithSrcControlAttribute(string name, DanteModuleWithSrcParameterId param):
         base(name, param, null){
      }
   }
   /// <summary>
   /// Used by device-level controls such as OperatingLevelValue, ChannelSwitchesEnabled and
   /// RecalibrateAll to bind a DeviceParameterId.
   /// </summary>
   internal class DeviceControlAttribute: AssignableControlAttribute {
      public DeviceControlAttribute(string name, DeviceParameterId param): base(name, param, null){}
   }
   internal class DigitalInputControlAttribute: AssignableControlAttribute {
      public DigitalInputControlAttribute(string name, DigitalInputParameterId param): base(name, param, null){}
   }
   internal class DigitalOutputControlAttribute: AssignableControlAttribute {
      public DigitalOutputControlAttribute(string name, DigitalOutputParameterId param):
         base(name, param, null){
      }
   }
}
