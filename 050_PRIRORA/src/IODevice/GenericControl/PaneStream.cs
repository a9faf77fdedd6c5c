/*
 * Assigner function registered under the device regularity that only pushes lists of integers to
 * its displays and ignores any input it receives.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBar.Functions.Modules;

namespace IODevice.GenericControl
{
    internal class PaneStream : AssignerFunction
    {
        /// <summary>
        /// The initial value is an empty list, shared by all instances.
        /// </summary>
        private static readonly IntListValueEventArgs messageCount = new IntListValueEventArgs(new List<int>());

        public PaneStream(AssignerRegularity activePath)
            : base(ExtractContext(activePath), DisplayAs.ValueStub, messageCount, InputValidity.Permissive,
                OutputValidity.NoTransform, DisplayUnits.None, LedColourType.Neutral, true)
        {
        }

        private static FunctionId ExtractContext(AssignerRegularity activePath)
        {
            // The id name is the regularity's string form, with both numeric parts zero.
            return new FunctionId(activePath.ToString(), AssignerRegularity.Device, 0, 0);
        }

        public void ClearStub(IEnumerable<int> activePath)
        {
            // Copies the sequence into a new list before sending it.
            SendToDisplays(new IntListValueEventArgs(activePath.ToList()));
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
