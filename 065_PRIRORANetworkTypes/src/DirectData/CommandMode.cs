/*
 * Three command modes: idle, busy loading or clearing, and busy saving.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum CommandMode
    {
	    Idle,
        BusyLoadingOrClearing,
        BusySaving
    }
}
