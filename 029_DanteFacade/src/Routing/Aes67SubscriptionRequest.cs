using System;
using System.Linq;
using System.Text;

using msclr.interop;

namespace DanteFacade.Routing
{
    /// <summary>
    /// Represents an AES67 subscription to an RxChannel.
    /// </summary>
    public class Aes67Subscription
    {
        string m_sdpGuid;
        UInt16 m_slot;

        /// <summary>
        /// Initializes a new instance of the <see cref="Aes67Subscription"/> class.
        /// </summary>
        /// <param name="sdpGuid">The Session ID from the SDP.</param>
        /// <param name="slot">The AES67 subscription slot.</param>
        public Aes67Subscription(String sdpGuid, UInt16 slot)
        {
            m_sdpGuid = sdpGuid;
            m_slot = slot;
        }

        /// <summary>
        /// Gets the Global ID of the SDP to subscribe to.
        /// </summary>
        /// <value>
        /// A GUID formatted as a string.
        /// </value>
        public string SdpGuid
        {
            get
            {
                return m_sdpGuid;
            }
        }

        /// <summary>
        /// The subscription slot slot to subscribe to. The mapping from slot to channel is defined by the SDP.
        /// </summary>
        /// <value>
        /// The slot.
        /// </value>
        public UInt16 Slot
        {
            get
            {
                return m_slot;
            }
        }

        /// <summary>
        /// Returns a string representation.
        /// </summary>
        /// <returns>
        /// A string representation.
        /// </returns>
        public override String ToString()
        {
            // Example: slot 3 with GUID g gives "3@g".
            return (new StringBuilder().Append(m_slot).Append("@").Append(m_sdpGuid).ToString());
        }
    }

    /// <summary>
    /// A request to subscripe an RxChannel to an AES67 subscription.
    /// </summary>
    public class Aes67SubscriptionRequest : RequestWithCallback<Aes67SubscriptionRequest>
    {
        RxChannel m_rxChannel;
        Aes67Subscription m_subscription;

        /// <summary>
        /// Initializes a new instance of the <see cref="Aes67SubscriptionRequest"/> class.
        /// </summary>
        /// <param name="rxChannel">The <see cref="RxChannel"/> to subscribe</param>
        /// <param name="subscription">The <see cref="Aes67Subscription"/> to which to subscribe</param>
        public Aes67SubscriptionRequest(RxChannel rxChannel, Aes67Subscription subscription) : base()
        {
            m_rxChannel = rxChannel;
            m_subscription = subscription;
        }

        /// <summary>
        /// Gets the <see cref="RxChannel"/> to subscribe/unsubscribe.
        /// </summary>
        /// <value>
        /// The rx channel.
        /// </value>
        /// <see cref="RxChannel"/>
        public RxChannel RxChannel
        {
            get
            {
                return m_rxChannel;
            }
        }

        /// <summary>
        /// Gets the AES67 subscription to target.
        /// </summary>
        /// <value>
        /// The subscription.
        /// </value>
        public Aes67Subscription Subscription
        {
            get
            {
                return m_subscription;
            }
        }

        /// <summary>
        /// Returns a string representation.
        /// </summary>
        /// <returns>
        /// A string representation.
        /// </returns>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Example: base text B, channel C and subscription S give "B[C][S]".
            sb.Append(base.ToString()).Append("[").Append(m_rxChannel).Append("][").Append(m_subscription).Append("]");
            return sb.ToString();
        }
    }    
}
