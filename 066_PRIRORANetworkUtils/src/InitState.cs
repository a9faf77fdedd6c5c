/*
 * Four states of hardware detection and initialisation, ending in success or failure.
 */
namespace PRIRORA.NetworkUtils
{
    public enum InitState
    {
        HardwareNotDetected,
        DetectedAndInitialising,
        InitialisedOk,
        InitialisationFailed
    }
}
