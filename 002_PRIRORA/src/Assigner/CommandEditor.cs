using PRIRORA.AssignerLib;
using PRIRORA.Diagnostics.Serialise;
using PRIRORA.ModuleLog;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils.Crc;

namespace Assigner
{
    /// <summary>
    /// A command editing function.
    /// </summary>
    /// <remarks>
    /// It is recommended that this function be allocated to an upper right corner text field.
    /// </remarks>
    internal class CommandEditor : AssignerFunction
    {
        /// <summary>
        /// Constructs an uninitialised function.
        /// </summary>
        internal CommandEditor()
        : base
           (
               centreLegend: CommonFunctionIds.NoFunctionId,
               displayAs: DisplayAs.CommandHistoryEditor,
               null,
               inputValidity: InputValidity.AcceptsNoInput,
               outputValidity: OutputValidity.GeneratesNoOutput,
               units: DisplayUnits.NoUnits,
               initialLedColour: LedColourType.NoLed,
               true
           )
        {
        }

        /// <summary>
        /// This function accepts no input, so received values are deliberately discarded.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
        }

        /// <summary>
        /// The base data must be collated first so that touch state is reset on the packet just
        /// prepared.
        /// </summary>
        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            // Resetting touch on every prepare keeps a stale touch from carrying into the next
            // packet sent.
            ResetTouch(networkPacket: PrepareData);
        }
    }
}
