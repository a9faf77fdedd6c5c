/*
 * Two more callback delegates of that shape: one Request-constrained argument, no return value.
 */
namespace DanteFacade.Routing
{
    public delegate void NetworkLatencyCallback<TRequest>(TRequest request) where TRequest : Request;
    public delegate void SubscriptionCallback<TRequest>(TRequest request) where TRequest : Request;
}
