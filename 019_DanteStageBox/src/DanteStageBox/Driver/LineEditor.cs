/*
 * Represents one analogue input channel. Each instance wires its Level gain and Enable switch
 * parameters into a PageSerializer. It also attaches a DomainManager that applies lock state to
 * the input's lockable parameters. The Name parameter follows the browsing channel: it shows that
 * channel's first label, or the channel number when there is none. ConditionConverter drives the
 * Level parameter of every input through IncreaseBitmap.
 */
namespace DanteStageBox.Driver
{
   using System.Globalization;
   using System.Linq;
   using PRIRORA.TempestDante.IODevice;
   using PRIRORA.TempestDante.IODevice.Control;
   using PRIRORA.TempestDante.IODevice.Construction;
   using PRIRORA.IODevice.Control;
   using PRIRORA.IODevice.Parameter;
   using PRIRORA.SolraLor.Domains;
   using PRIRORA.SolraLor.Parameters;
   using PRIRORA.Severity;
   using PRIRORA.NetworkTypes;
   using PRIRORA.DanteStageBox;

   internal class LineEditor : AudioChannel<AnalogueInputParameterId>, ITransmittedChannel
   {
      private static readonly SeverityTraceSource activePath = SeverityTraceSource.Build<LineEditor>(true);

      private readonly PageSerializer optionsPosition;

      private readonly DomainManager<AnalogueInputParameterId> messageSet;
      private DanteFacade.Browsing.Channel lineCache;

      /// <summary>
      /// The base is built from a domains builder for this slot, this number and the Input style.
      /// The serializer and lock manager are created after it and look up their parameters through
      /// it.
      /// </summary>
      private LineEditor(Slot activePath, int optionsPosition, ParameterRangeBuilder messageSet)
          : base(new AudioChannelDomainsBuilder(activePath, optionsPosition, 1, RoutingAssignerArgs.IoStyle.Input), messageSet)
      {
         this.optionsPosition = new PageSerializer(this.IncreaseBitmap, this.EnablePane);
         this.messageSet = new DomainManager<AnalogueInputParameterId>(this.GetDeviceParameter<DeviceParameter>);
      }

      /// <summary>
      /// Channels are numbered from 1, so a count of 4 yields numbers 1, 2, 3 and 4, and a count of
      /// 0 gives an empty array. The nested converter holds the menu item and slot so that its
      /// method can be passed to Select.
      /// </summary>
      public static LineEditor[] ClosePartition(MenuItem activePath, Slot optionsPosition, ushort messageSet)
      {
         var ActionType = new CommandConverter { activePath = activePath, optionsPosition = optionsPosition };

         return Enumerable.Range(1, messageSet).Select(ActionType.FormatMenuItem).ToArray();
      }

      public DanteFacade.Browsing.Channel BrowsingChannel
      {
         get
         {
            return this.lineCache;
         }

         set
         {
            this.lineCache = value;
            this.RefreshName();
         }
      }

      public void RefreshName()
      {
         this.PrintFile.ProcessNativeValue(this.ReplaceFile());
      }

      /// <summary>
      /// Only the first label is used. A null channel, a null or empty label array, or a null first
      /// name all fall back to Number in invariant culture; for example, channel 3 gives "3".
      /// </summary>
      private string ReplaceFile()
      {
         var ContainerOrder = this.lineCache;

         if (ContainerOrder != null)
         {
            var heightSequence = ContainerOrder.Labels;

            if (heightSequence != null && heightSequence.Length > 0)
            {
               var heightInit = heightSequence[0].Name;

               if (heightInit != null)
               {
                  return heightInit;
               }
            }
         }

         return this.Number.ToString(CultureInfo.InvariantCulture);
      }

      private StringDeviceParameter PrintFile
      {
         get
         {
            return this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name);
         }
      }

      internal GainDeviceParameter IncreaseBitmap
      {
         get
         {
            return this.GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.Level);
         }
      }

      private SwitchDeviceParameter EnablePane
      {
         get
         {
            return this.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.Enable);
         }
      }

      public override SeverityTraceSource Trace
      {
         get
         {
            return activePath;
         }
      }

      public void BatchBuildTextFile(IntParameter activePath)
      {
         this.optionsPosition.BuildOutline(activePath);
      }

      public void BatchBuildConfig(BoolParameter activePath)
      {
         this.optionsPosition.ResolveDeployment = activePath;
      }

      /// <summary>
      /// Disposes the lock manager and serializer created in the constructor and drops the browsing
      /// channel. base.Dispose runs in finally, so it happens even if one of those calls throws.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         try
         {
            if (disposing)
            {
               this.messageSet.Dispose();
               this.optionsPosition.Dispose();
               this.lineCache = null;
            }
         }
         finally
         {
            base.Dispose(disposing);
         }
      }

      private sealed class CommandConverter
      {
         public MenuItem activePath;
         public Slot optionsPosition;

         public LineEditor FormatMenuItem(int activePath)
         {
            return new LineEditor(this.optionsPosition, activePath, this.activePath.ProcessDevice);
         }
      }
   }
}
