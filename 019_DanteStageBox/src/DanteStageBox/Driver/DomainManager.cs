/*
 * Lets one boolean "locker" parameter of a channel control the read-only state of a set of
 * "lockable" parameters. The static constructor reads enum attributes once to find those ids. Each
 * instance subscribes to the locker's confirmed-value event and, on each update, pushes the
 * locker's confirmed formatted value to every lockable parameter through UpdateReadOnly.
 */
namespace DanteStageBox.Driver
{
   using System;
   using System.Linq;
   using PRIRORA.IODevice;
   using PRIRORA.IODevice.Parameter;
   using PRIRORA.TempestDante.IODevice.Control;
   using PRIRORA.UtilsLib;
   using PRIRORA.DanteStageBox.Behaviours;

   internal class DomainManager<TParameter> : HardwareObject where TParameter : struct
   {
      private static readonly TParameter[] lineID;
      private static readonly TParameter sessionID;
      private Func<TParameter, DeviceParameter> valuesToken;

      /// <summary>
      /// Runs once per closed type, for example once for AnalogueInputParameterId. If no entry
      /// carries LockerAttribute, First throws, the exception is swallowed, and the locker id stays
      /// at default(TParameter).
      /// </summary>
      static DomainManager()
      {
         var NodeIds = AttributeHelpers.GetFromEnumEntries<TParameter, LockableAttribute>();
         var nodeID = NodeIds.Where(node => node.Value != null);
         lineID = nodeID.Select(node => node.Key).ToArray();

         try
         {
            var ReferenceTypes = AttributeHelpers.GetFromEnumEntries<TParameter, LockerAttribute>();
            var referenceId = ReferenceTypes.First(reference => reference.Value != null);
            sessionID = referenceId.Key;
         }
         catch (InvalidOperationException)
         {
         }
      }

      public DomainManager(Func<TParameter, DeviceParameter> getDeviceParameter)
      {
         valuesToken = getDeviceParameter;
         // The lookup must return a BoolDeviceParameter for the locker id, because the cast result
         // is used directly to attach the handler.
         IncreaseOptions.ConfirmedValueUpdated += this.ResolveFile;
      }

      private BoolDeviceParameter IncreaseOptions
      {
         get
         {
            return this.valuesToken(sessionID) as BoolDeviceParameter;
         }
      }

      private void ResolveFile(object sender, EventArgs optionsPosition)
      {
         // After Dispose clears the delegate, updates return at the null check without touching
         // any parameter.
         var ItemIdentifier = this.valuesToken;
         if (ItemIdentifier == null)
         {
            return;
         }

         var NodeState = this.IncreaseOptions.ConfirmedFormattedValue;

         foreach (var parameter in lineID.Select(ItemIdentifier))
         {
            parameter.UpdateReadOnly(this, NodeState);
         }
      }

      protected override void Dispose(bool disposing)
      {
         try
         {
            if (disposing)
            {
               this.valuesToken = null;
            }
         }
         finally
         {
            base.Dispose(disposing);
         }
      }
   }
}
