/*
 * A request with no data of its own beyond what RequestWithCallback provides.
 */
namespace DanteFacade
{
    public class PingRequest : RequestWithCallback<PingRequest>
    {
        public PingRequest()
        {
        }
    }
}
