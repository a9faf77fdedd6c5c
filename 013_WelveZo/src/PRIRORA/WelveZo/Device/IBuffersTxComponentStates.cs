/*
 * Contract for starting and stopping transmit buffering with a token, and for switching automatic
 * device validation.
 */
namespace PRIRORA.WelveZo.Device
{
    public interface IBuffersTxComponentStates
    {
        bool IsBuffering { get; }
        bool StartBuffering(object token);
        bool StopBuffering(object token);
        void SetAutoValidateDevice(bool autoValidate);
    }
}
