/*
 * Button sets for user prompts: none, Ok or Cancel alone, Ok-Cancel, or Yes-No.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum UserPromptButtonType
    {
        None,
        Ok,
        Cancel,
        OkCancel,
        YesNo
    }
}
