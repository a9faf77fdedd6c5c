using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DanteFacade.Routing
{
    /// <summary>
    /// A request to subscribe several receive channels of one device at once, each to a Dante
    /// subscription (a blank subscription unsubscribes the channel).
    /// </summary>
    public class BatchDanteSubscriptionRequest : RequestWithCallback<BatchDanteSubscriptionRequest>
    {
        /// <summary>Takes a copy of the subscriptions by receive channel (of any RxChannel type).</summary>
        public BatchDanteSubscriptionRequest(IDictionary subscriptions)
        {
            Subscriptions = subscriptions.Cast<DictionaryEntry>().ToDictionary(entry => (RxChannel)entry.Key, entry => (DanteSubscription)entry.Value);
        }

        public Dictionary<RxChannel, DanteSubscription> Subscriptions { get; }

        public override string ToString()
        {
            return base.ToString() + "[" + string.Join(", ", Subscriptions.Select(pair => pair.Key + " <- " + pair.Value)) + "]";
        }
    }
}
