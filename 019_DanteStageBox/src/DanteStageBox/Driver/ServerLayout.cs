/*
 * Represents one analogue output channel. It has no per-channel logic beyond its trace source, and
 * all parameter setup is left to the AudioChannel base, which is built with the Output style.
 */
namespace DanteStageBox.Driver
{
   using System.Linq;
   using PRIRORA.TempestDante.IODevice;
   using PRIRORA.TempestDante.IODevice.Construction;
   using PRIRORA.IODevice.Control;
   using PRIRORA.SolraLor.Domains;
   using PRIRORA.Severity;
   using PRIRORA.NetworkTypes;
   using PRIRORA.DanteStageBox;

   internal class ServerLayout : AudioChannel<AnalogueOutputParameterId>
   {
      private static readonly SeverityTraceSource activePath = SeverityTraceSource.Build<ServerLayout>(true);

      private ServerLayout(Slot activePath, int optionsPosition, ParameterRangeBuilder messageSet)
         : base(new AudioChannelDomainsBuilder(activePath, optionsPosition, 1, RoutingAssignerArgs.IoStyle.Output), messageSet)
      {
      }

      /// <summary>
      /// Factory method to create device I/O implementation instances.
      /// </summary>
      /// <param name="activePath">Item providing the parameter range builder.</param>
      /// <param name="optionsPosition">Device slot.</param>
      /// <param name="messageSet">The number of output devices to create.</param>
      /// <returns>Collection of device implementations.</returns>
      public static ServerLayout[] ClosePartition(MenuItem activePath, Slot optionsPosition, ushort messageSet)
      {
         // Numbering starts at 1, so a count of 2 creates outputs 1 and 2. ProcessDevice is read
         // from the menu item once for each channel created.
         var ActionType = new ActionType { activePath = activePath, optionsPosition = optionsPosition };

         return Enumerable.Range(1, messageSet).Select(ActionType.FormatMenuItem).ToArray();
      }

      public override SeverityTraceSource Trace
      {
         get
         {
            return activePath;
         }
      }

      /// <summary>
      /// Holds the menu item and slot so that FormatMenuItem can serve as the Select projection,
      /// turning each channel number into a ServerLayout.
      /// </summary>
      private sealed class ActionType
      {
         public MenuItem activePath;
         public Slot optionsPosition;

         public ServerLayout FormatMenuItem(int activePath)
         {
            return new ServerLayout(this.optionsPosition, activePath, this.activePath.ProcessDevice);
         }
      }
   }
}
