/*
 * Request states: pending, or executed with or without an error.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum RequestStatus
    {
        Pending,
        ExecutedOk,
        ExecutedWithError
    }
}
