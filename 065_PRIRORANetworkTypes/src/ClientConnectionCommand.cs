/*
 * Commands for a client connection; None is 0, the default.
 */
namespace PRIRORA.NetworkTypes
{
    public enum ClientConnectionCommand
    { 
        None = 0,
        Disconnect = 1,
        Accept = 2
    }
}
