/*
 * Turns LED value events into group swaps, but only while the last prepare step reported valid
 * output. Prepare stores its arguments and, on invalid output, forces the off state. Display maps
 * LED on or off to that same state. A state is applied only on a transition: on calls Swap on the
 * owned swapper, and off calls the supplied LED-driven swapper's switch-off handler.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AssignerGroups
{
    internal class ActivatorInvoker : AssignerControl
    {
        /// <summary>
        /// Last applied LED state. It stays null until the first transition, so the first call
        /// always acts, even when it is false.
        /// </summary>
        private bool? filterCache;

        private readonly FunctionGroupSwapper rootTimer;

        private readonly LedDrivenGroupSwapper colorList;

        private PrepareEventArgs messageID;

        public ActivatorInvoker(string currentKeywords, AssignerRegularity activeUserData, int categoryInstance,
                     int currentSyncObject, LedDrivenGroupSwapper filterHeader) : base ( currentKeywords,
            activeUserData, categoryInstance, currentSyncObject )
        {
            rootTimer = new FunctionGroupSwapper();
            colorList = filterHeader;
        }

        /// <summary>
        /// Reads false both before any state has been applied and after an off.
        /// </summary>
        public bool BuildAction => filterCache ?? false;

        public FunctionGroupSwapper FunctionGroupSwapper => rootTimer;

        public override void Display(ValueEventArgs e)
        {
            PrepareEventArgs messageID = this.messageID;

            if ( messageID != null && messageID.OutputValid == OutputValidity.Valid )
            {
                if ( e is LedValueEventArgs ledValueEventArgs )
                {
                    HideAspect ( ledValueEventArgs.LedStatus == LedStatus.On );
                }
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            messageID = e;
            if ( messageID.OutputValid != OutputValidity.Valid )
            {
                HideAspect ( false );
            }
        }

        private void HideAspect(bool currentKeywords)
        {
            // Example: the sequence on, on, off gives one Swap and then one switch-off; the
            // repeated on is ignored.
            if ( !filterCache.HasValue || filterCache.Value != currentKeywords )
            {
                filterCache = currentKeywords;
                if ( currentKeywords )
                {
                    FunctionGroupSwapper.Swap();
                }
                else
                {
                    CheckStub();
                }
            }
        }

        private void CheckStub() { colorList.HandleLedSwitchOff(); }
    }
}
