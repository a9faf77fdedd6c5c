/*
 * A metering client for one device that assigns meter slot numbers to the driver's meterable
 * components. At construction it sizes a SlotRange from the number of IMeterable entries in the
 * driver's registry and subscribes to the range's NumbersChanged event. Each change pushes the
 * current numbers, in order, to the meter slot parameters. Being dropped from the server removes
 * the subscription.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;

using DanteFacade.Browsing;
using PRIRORA.TempestDante.Metering;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

#endregion // Using Directives

namespace TempestDante.IODevice
{
    class ConfigStream
      : MeteringClient
    {
        private readonly DanteDeviceDriver deviceDriver;
        private readonly SlotRange slotRange;

        public ConfigStream(
          Device device,
          DanteDeviceDriver deviceDriver )
          : base( device )
        {
            this.deviceDriver = deviceDriver;

            var
            meterableArr = this.Meterables;
            // The range is sized from the count taken at construction time.
            var meterableCt = meterableArr.Count();
            this.slotRange =
              new SlotRange( ( uint ) meterableCt );
            this.slotRange.NumbersChanged +=
              this.HandleNumbersChanged;
        }

        /// <summary>
        /// Re-queried on every access, so each use sees the registry's current contents rather than
        /// a snapshot.
        /// </summary>
        private IEnumerable<IMeterable> Meterables
        {
            get
            {
                var meterables =
                      deviceDriver.GenerateRegistry.OfType<IMeterable>();
                return meterables;
            }
        }

        public override SlotRange SlotRange
        {
            get { return this.slotRange; }
        }

        protected override void HandleDroppedFromServer()
        {
            base.HandleDroppedFromServer();

            // Unsubscribing stops later slot number changes from issuing set requests once the
            // client is dropped.
            this.slotRange.NumbersChanged -=
              this.HandleNumbersChanged;
        }

        private void RequestSlotNumbers(
          IEnumerable<int> slotNumbers )
        {
            // Meterables without a slot parameter are filtered out before pairing, so the numbers
            // go to the remaining parameters in order.
            var
            slotParameterArr =
              this.Meterables
                  .Select( meterable => meterable.MeterSlotParameter )
                  .WhereNotNull();
            // Zip stops at the shorter sequence. With three parameters and two numbers, only the
            // first two parameters get a set request; extra numbers are ignored.
            var
            setArr =
              slotParameterArr.Zip(
                slotNumbers,
                ( slotParameter, slotNumber ) =>
                  new
                  {
                    signalLevelParameter = slotParameter,
                    slotNumber = slotNumber
                  }
              );

            foreach ( var set in setArr )
            {
                set.signalLevelParameter.RequestSet(
                  set.slotNumber
                );
            }
        }

        private void HandleNumbersChanged(
          object
          sender,
          System.EventArgs
          e )
        {
            this.RequestSlotNumbers( this.slotRange.Numbers );
        }
    }
}
