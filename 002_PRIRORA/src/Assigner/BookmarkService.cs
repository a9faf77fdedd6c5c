using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ModuleLog;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;
using PRIRORA.Utils.Crc;

namespace Assigner
{
    /// <summary>
    /// An implementation of a service using a function.
    /// </summary>
    internal class BookmarkService<TValue> : AssignerFunction
    {
        /// <summary>
        /// Constructs a bookmark service.
        /// </summary>
        /// <param name="name">Specifies the name of the service.</param>
        public BookmarkService(string name, int index, AssignerRegularity regularity, int regular)
           : base
           (
               centreLegend: name,
               regularity: regularity,
               index,
               regular,
               displayAs: DisplayAs.FunctionWithNoStatus,
               null,
               inputValidity: InputValidity.AcceptsOneInput,
               outputValidity: OutputValidity.GeneratesOneOutput,
               units: DisplayUnits.NoUnits,
               initialLedColour: LedColourType.NoLed,
               true
           )
        {
        }

        /// <summary>
        /// Raised when a value is received.
        /// </summary>
        public event Action<TValue> idAvailable;

        /// <summary>
        /// Receives an input from another function into this function.
        /// </summary>
        /// <param name="e"></param>
        protected internal override void Input(ValueEventArgs e)
        {
            // Values of any other event-argument type are ignored, and nothing is raised for them.
            if (e is GenericValueEventArgs c)
            {
                // The cast through object throws InvalidCastException if the received value is not
                // a TValue; no handlers means nothing is raised.
                idAvailable?.Invoke((TValue)(object)c.Value);
            }
        }
    }
}
