/*
 * Supplies the factory type for each analogue output parameter id and is exported to MEF as a
 * shared ParameterFactoryLookup, in the same way as DatabaseInfo for inputs.
 */
namespace DanteStageBox.Driver
{
   using System.Collections.Generic;
   using System.ComponentModel.Composition;
   using PRIRORA.TempestDante.IODevice.Construction;
   using PRIRORA.IODevice.Control;
   using PRIRORA.DanteStageBox;

   [Export(typeof(ParameterFactoryLookup))]
   [PartCreationPolicy(CreationPolicy.Shared)]
   internal sealed class IconProvider : ParameterFactoryLookup<AnalogueOutputParameterId>
   {
      /// <summary>
      /// Outputs have six entries: name, label, meter, overload, topology mode and enable. Unlike
      /// the input table, there are no LED colour, input mode or gain entries. TopologyMode and
      /// Enable share SwitchParameterFactory. The initializer uses Add, so a repeated id would
      /// throw ArgumentException at type initialization.
      /// </summary>
      private static readonly Dictionary<AnalogueOutputParameterId, System.Type> activePath = new Dictionary<AnalogueOutputParameterId, System.Type>
                                                                                              {
                                                                                              { AnalogueOutputParameterId.Name, typeof(StringParameterFactory) },
                                                                                              { AnalogueOutputParameterId.Label, typeof(StringParameterFactory) },
                                                                                              { AnalogueOutputParameterId.Meter, typeof(MeterSlotParameterFactory) },
                                                                                              { AnalogueOutputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory) },
                                                                                              { AnalogueOutputParameterId.TopologyMode, typeof(SwitchParameterFactory) },
                                                                                              { AnalogueOutputParameterId.Enable, typeof(SwitchParameterFactory) },
                                                                                              };

      /// <summary>
      /// Returns the single static dictionary, not a copy.
      /// </summary>
      protected override Dictionary<AnalogueOutputParameterId, System.Type> ParameterFactories
      {
         get
         {
            return activePath;
         }
      }
   }
}
