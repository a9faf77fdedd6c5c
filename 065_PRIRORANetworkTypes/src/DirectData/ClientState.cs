/*
 * Two-state readiness flag for a client: not ready, or ready.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum ClientState
    {
        NotReady,
        Ready
    }
}
