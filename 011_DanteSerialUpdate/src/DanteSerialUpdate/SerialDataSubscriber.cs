/*
 * Blocks a worker task until a ConMon subscription request finishes. The completion callback
 * either sets a volatile flag, so TaskCallback returns true, or cancels the runner, so it returns
 * false.
 */
using DanteFacade.ConMon;
using PRIRORA.UtilsLib;

namespace DanteSerialUpdate
{
    internal sealed class SerialDataSubscriber : TaskRunner<bool>
    {
        private volatile bool _isDone;

        public SerialDataSubscriber() : base("DanteSerialUpdate.Subscriber")
        {
        }

        protected override bool TaskCallback()
        {
            while (!Cancellation.IsCancellationRequested)
            {
                if (_isDone)
                {
                    return true;
                }

                // Polls every 100 ms, because the flag is set from another thread.
                System.Threading.Thread.Sleep(100);
            }

            return false;
        }

        public void OnSubscriptionRequestCompleted(SubscriptionRequest request)
        {
            if (request != null && request.WasSuccessful)
            {
                _isDone = true;
            }
            else
            {
                Cancellation.Cancel();
            }
        }
    }
}
