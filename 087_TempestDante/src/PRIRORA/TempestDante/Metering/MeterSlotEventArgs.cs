using System;

namespace PRIRORA.TempestDante.Metering
{
    /// <summary>
    /// Args used in event sent when assigned meter slot has a signal overload.
    /// </summary>
    public sealed class MeterSlotEventArgs : EventArgs
    {
        /// <summary>
        /// The slot number is fixed at construction, so a handler always sees the slot that raised
        /// the event.
        /// </summary>
        private readonly int meterSlot;

        /// <summary>
        /// The meter slot.
        /// </summary>
        public int MeterSlot
        {
            get
            {
                return meterSlot;
            }
        }

        /// <param name="meterSlot">
        /// Meter slot with signal overload.
        /// </param>
        public MeterSlotEventArgs(int meterSlot)
        {
            this.meterSlot = meterSlot;
        }
    }
}
