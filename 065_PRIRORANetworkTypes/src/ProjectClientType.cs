/*
 * Names the client kinds with fixed values 0 to 3; Unknown is the default.
 */
namespace PRIRORA.NetworkTypes
{
    public enum ProjectClientType
    {
        Unknown = 0,
        AudioServer = 1,
        FrontPanel = 2,
        Laptop = 3,
    }
}
