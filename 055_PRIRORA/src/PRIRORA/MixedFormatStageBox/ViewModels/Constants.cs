namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// Values the stage box view models share with their drivers' device specifications.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The 1-based analogue inputs that take a mic (the audioInputsWithMic of the A16.D16 and
        /// PatchR [DeviceSpecification]).
        /// </summary>
        public static readonly ushort[] AnalogueAudioChannelInputsWithMic = { 9, 10, 11, 12 };
    }
}
