namespace DanteFacade.Routing
{
    /// <summary>The audio format of a flow: sample rate and encoding.</summary>
    public class Format
    {
        public Format(uint sampleRate, ushort encoding)
        {
            SampleRate = sampleRate;
            Encoding = encoding;
        }

        public uint SampleRate { get; }

        public ushort Encoding { get; }

        public override string ToString()
        {
            return SampleRate + " Hz, encoding " + Encoding;
        }
    }
}
