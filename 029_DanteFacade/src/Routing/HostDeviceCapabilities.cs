namespace DanteFacade.Routing
{
    /// <summary>The formats a channel reports until its device has been read: 48 kHz, 24-bit PCM.</summary>
    public struct HostDeviceCapabilities
    {
        public static readonly HostDeviceCapabilities Default = new HostDeviceCapabilities(48000, 24);

        public HostDeviceCapabilities(uint sampleRate, ushort pcmBits)
        {
            SampleRate = sampleRate;
            PcmBits = pcmBits;
        }

        public uint SampleRate { get; }

        public ushort PcmBits { get; }

        public override string ToString()
        {
            return SampleRate + " Hz, PCM" + PcmBits;
        }
    }
}
