/*
 * States of a client connection; UnSet is 0, so a new value starts unset.
 */
namespace PRIRORA.NetworkTypes
{
   public enum ClientConnectionStatus
    {
        UnSet = 0,
        JoinedAwaitingPassword = 1,
        AwaitingAuthorisation = 2,
        ConnectedOk = 3,
        Faulted = 4,
        Disconnected = 5
    }
}
