/*
 * Blocks a worker task until a ConMon unsubscription request finishes, returning true on success
 * and false once the runner is cancelled.
 */
using DanteFacade.ConMon;
using PRIRORA.UtilsLib;

namespace DanteSerialUpdate
{
    internal sealed class SerialDataUnsubscriber : TaskRunner<bool>
    {
        /// <summary>
        /// Written by the completion callback and read by the polling task on another thread, hence
        /// volatile.
        /// </summary>
        private volatile bool _unsubscriberCompleted;

        #region Constructor

        public SerialDataUnsubscriber() : base("DanteSerialUpdate.Unsubscriber")
        {
        }

        #endregion

        #region Task Entry Point

        protected override bool TaskCallback()
        {
            while (!Cancellation.IsCancellationRequested)
            {
                if (_unsubscriberCompleted)
                {
                    return true;
                }

                System.Threading.Thread.Sleep(100);
            }

            return false;
        }

        #endregion

        #region Serial Data Subscriber

        /// <summary>
        /// A null or unsuccessful request cancels the runner instead of setting the flag, so the
        /// polling loop ends and returns false.
        /// </summary>
        public void OnUnsubscriptionRequestCompleted(SubscriptionRequest request)
        {
            if (request != null && request.WasSuccessful)
            {
                _unsubscriberCompleted = true;
            }
            else
            {
                Cancellation.Cancel();
            }
        }

        #endregion
    }
}
