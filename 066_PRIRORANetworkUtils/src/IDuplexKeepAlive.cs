using System.ServiceModel;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    ///   The keep-alive contract of a session-based duplex service: the client keeps the session
    ///   alive through the <see cref="IKeepAlive"/> operations, and the service's callback contract
    ///   (itself an <see cref="IKeepAlive"/>) lets the service keep the callback channel alive.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IDuplexKeepAlive : IKeepAlive
    {
    }
}
