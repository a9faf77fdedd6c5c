/*
 * Event data carrying an array of client subscriptions. The getter hands out a fresh clone of the
 * array on each call.
 */
using DanteFacade.ConMon;
using System;

namespace PRIRORA.DanteDotNet.ConMon
{
    public class ClientSubscriptionsEventArgs : EventArgs
    {
        private readonly ClientSubscription[] clientSubscriptions;

        public ClientSubscriptionsEventArgs(ClientSubscription[] clientSubscriptions)
        {
            // The array reference is stored without copying, so changes the caller makes to it
            // afterwards show through. A null array makes the getter throw.
            this.clientSubscriptions = clientSubscriptions;
        }

        public ClientSubscription[] ClientSubscriptions
        {
            get
            {
                return (ClientSubscription[])clientSubscriptions.Clone();
            }
        }
    }
}
