/*
 * Builds the device I/O objects for one audio device. Given an I/O family profile, it creates
 * input channels (LineEditor) or output channels (ServerLayout) for the profile's slot. The
 * quantities come from InputCount and OutputCount, and every channel uses the MenuItem passed to
 * the constructor.
 */
namespace DanteStageBox.Driver
{
   using System;
   using System.Linq;
   using PRIRORA.IODevice;
   using PRIRORA.SolraLor;
   using PRIRORA.NetworkTypes;

   internal sealed class FormStack : DeviceIOBuilder
   {
      private MenuItem activePath;
      private ushort optionsPosition;
      private ushort messageSet;

      public FormStack(MenuItem activePath)
      {
         this.activePath = activePath;
      }

      public ushort InputCount
      {
         get
         {
            return this.optionsPosition;
         }

         set
         {
            this.optionsPosition = value;
         }
      }

      public ushort OutputCount
      {
         get
         {
            return this.messageSet;
         }

         set
         {
            this.messageSet = value;
         }
      }

      /// <summary>
      /// Set the counts before calling this. They default to zero, and Enumerable.Range(1, 0)
      /// yields nothing, so an unset count gives an empty array. A Device profile throws
      /// ArgumentException, and any unlisted style throws ArgumentOutOfRangeException.
      /// </summary>
      public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
      {
         switch (ioFamilyProfile.IoStyle)
         {
            case RoutingAssignerArgs.IoStyle.Device:
               throw new ArgumentException();
            case RoutingAssignerArgs.IoStyle.Input:
               return LineEditor.ClosePartition(this.activePath, ioFamilyProfile.Slot, this.InputCount).ToArray<DeviceIO>();
            case RoutingAssignerArgs.IoStyle.Output:
               return ServerLayout.ClosePartition(this.activePath, ioFamilyProfile.Slot, this.OutputCount).ToArray<DeviceIO>();
            default:
               throw new ArgumentOutOfRangeException();
         }
      }

      protected override void Dispose(bool disposing)
      {
         try
         {
            if (disposing)
            {
               this.activePath = null;
            }
         }
         finally
         {
            base.Dispose(disposing);
         }
      }
   }
}
