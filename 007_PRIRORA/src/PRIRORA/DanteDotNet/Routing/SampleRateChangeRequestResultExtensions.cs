/*
 * Any nonzero SampleRateChangeRequestResult counts as an error; zero means success.
 */
namespace PRIRORA.DanteDotNet.Routing
{
    public static class SampleRateChangeRequestResultExtensions
    {
        public static bool IsError(this SampleRateChangeRequestResult result) => result != 0;
    }
}
