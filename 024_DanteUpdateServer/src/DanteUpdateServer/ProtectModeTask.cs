/*
 * Waits until a ProtectModeComponent reports a target state. The constructor reads the component's
 * last received state and subscribes to StateChanged, whose handler refreshes currentState.
 * TaskCallback polls that field every 100 ms and returns true on a match, or false once
 * cancellation is requested.
 */
using System;
using System.Threading;
using PRIRORA.UtilsLib;

namespace DanteUpdateServer
{
    internal sealed class ProtectModeTask : TaskRunner<bool>
    {
        private readonly bool targetState;
        private bool currentState;




        public ProtectModeTask(ProtectModeComponent component, bool targetState)
            : base("DanteUpdateServer.Communication.DeviceProtectMode")
        {
            this.targetState = targetState;
            component.StateChanged += HandleStateChanged;
            component.GetLastReceivedState(out currentState);
        }



        protected override bool TaskCallback()
        {
            while (!Cancellation.IsCancellationRequested)
            {
                if (currentState == targetState)
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }



        private void HandleStateChanged(object sender, EventArgs e)
        {
            ((ProtectModeComponent)sender).GetLastReceivedState(out currentState);
        }
    }
}
