/*
 * Five response values: None, plus Ok, Cancel, Yes and No.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum ResponseType
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }
}
