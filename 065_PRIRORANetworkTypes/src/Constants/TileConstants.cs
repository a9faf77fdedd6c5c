/*
 * Reserves tile id 0 as the value that means no tile.
 */
namespace PRIRORA.NetworkTypes.Constants
{
    public static class TileConstants
    {
        public const int NoTileId = 0;
    }
}
