/*
 * Two file modification kinds: copy into a background directory, or deletion in a temp directory.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum FileModificationType
    {
        CopyToBackgroundDir,
        DeletionInTempDir
    }
}
