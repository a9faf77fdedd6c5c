/*
 * Counts every result other than Ok as an error, including NoChange and StateUnestablished.
 */
namespace PRIRORA.DanteDotNet.Routing
{
    public static class ClockStatusChangeRequestResultExtensions
    {
        public static bool IsError(this ClockStatusChangeRequestResult result)
        {
            return result != ClockStatusChangeRequestResult.Ok;
        }
    }
}
