/*
 * Two generic void callbacks, each taking one request whose type is constrained to Request.
 */
namespace DanteFacade
{
    public delegate void RequestCallback<TRequest>(TRequest request) where TRequest : Request;
    public delegate void ValueRequestCallback<TRequest>(TRequest request) where TRequest : Request;
}
