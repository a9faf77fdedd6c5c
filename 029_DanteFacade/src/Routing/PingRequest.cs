/*
 * A request with no data of its own beyond its base.
 */
namespace DanteFacade.Routing
{
    public class PingRequest : RequestWithCallback<PingRequest>
    {
        public PingRequest() : base()
        {
        }

    }
}
