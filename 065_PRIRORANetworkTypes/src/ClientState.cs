/*
 * Client readiness; NotReady is 0, so a default value means not ready.
 */
namespace PRIRORA.NetworkTypes
{
    public enum ClientState
    {
        NotReady = 0,
        Ready    = 1
    }
}
