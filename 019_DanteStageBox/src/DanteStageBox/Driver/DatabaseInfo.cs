/*
 * Supplies the factory type for each analogue input parameter id through a lookup class that MEF
 * exports under the non-generic ParameterFactoryLookup contract. The mapping is one static
 * dictionary built when the type is first used. The ParameterFactories override returns that same
 * instance. IconProvider does the same for analogue outputs.
 */
namespace DanteStageBox.Driver
{
   using System.Collections.Generic;
   using System.ComponentModel.Composition;
   using PRIRORA.TempestDante.IODevice.Control;
   using PRIRORA.TempestDante.IODevice.Construction;
   using PRIRORA.IODevice.Control;
   using PRIRORA.DanteStageBox;

   /// <summary>
   /// With CreationPolicy.Shared a MEF container creates at most one instance of this lookup and
   /// gives it to each import it satisfies. Because the table is static, any extra instances would
   /// still share it.
   /// </summary>
   [Export(typeof(ParameterFactoryLookup))]
   [PartCreationPolicy(CreationPolicy.Shared)]
   internal sealed class DatabaseInfo : ParameterFactoryLookup<AnalogueInputParameterId>
   {
      /// <summary>
      /// Several ids share one factory type: SwitchParameterFactory covers eight of the sixteen
      /// ids, and StringParameterFactory and GainParameterFactory each cover two. The collection
      /// initializer calls Add for each pair, so listing an id twice would throw ArgumentException
      /// when the type initializes. LineEditor reads Name, Level and Enable as string, gain and
      /// switch parameters, which matches the factory types given here for those ids.
      /// </summary>
      private static readonly Dictionary<AnalogueInputParameterId, System.Type> activePath = new Dictionary<AnalogueInputParameterId, System.Type>
                                                                                             {
                                                                                                { AnalogueInputParameterId.Name, typeof(StringParameterFactory) },
                                                                                                { AnalogueInputParameterId.Label, typeof(StringParameterFactory) },
                                                                                                { AnalogueInputParameterId.LedColour, typeof(LedColourDeviceParameter.Factory) },
                                                                                                { AnalogueInputParameterId.Meter, typeof(MeterSlotParameterFactory) },
                                                                                                { AnalogueInputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory) }, 
                                                                                                { AnalogueInputParameterId.TopologyMode, typeof(SwitchParameterFactory) }, 
                                                                                                { AnalogueInputParameterId.InputMode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                                                                                                { AnalogueInputParameterId.Level, typeof(GainParameterFactory) },
                                                                                                { AnalogueInputParameterId.MicLevel, typeof(GainParameterFactory) },
                                                                                                { AnalogueInputParameterId.AdIn, typeof(SwitchParameterFactory) },     
                                                                                                { AnalogueInputParameterId.Enable, typeof(SwitchParameterFactory) },            
                                                                                                { AnalogueInputParameterId.ManualMuteDebounce, typeof(SwitchParameterFactory) }, 
                                                                                                { AnalogueInputParameterId.AutoMuteLedColourUi, typeof(SwitchParameterFactory) },  
                                                                                                { AnalogueInputParameterId.AutoMuteLedColourDsp, typeof(SwitchParameterFactory) },  
                                                                                                { AnalogueInputParameterId.MicMuteLedColourDsp, typeof(SwitchParameterFactory) },  
                                                                                                { AnalogueInputParameterId.AudioMuteAllLedColourOut, typeof(SwitchParameterFactory) },  
                                                                                             };

      /// <summary>
      /// Returns the static dictionary itself, not a copy, so a change made through it would be
      /// seen by every instance of this lookup.
      /// </summary>
      protected override Dictionary<AnalogueInputParameterId, System.Type> ParameterFactories
      {
         get
         {
            return activePath;
         }
      }
   }
}
