/*
 * Six dialog kinds, from password prompts to progress and blocking-operation dialogs.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum DialogType
    {
        PasswordChangePrompt,
        Progress,
        UserPrompt,
        PasswordPrompt,
        SurfaceLock,
        BlockingOperation
    }
}
