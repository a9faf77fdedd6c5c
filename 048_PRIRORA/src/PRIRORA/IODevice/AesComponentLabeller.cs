/*
 * Labels AES device components by mapping each component number to an AES channel through its
 * parity, then asking AesAudioHelpers for that channel's title or short label.
 */
namespace PRIRORA.IODevice
{
    using PRIRORA.TalbeVik.IO;

    /// <summary>
    /// Default <see cref="ILabelsComponents"/> implementation for AES devices
    /// </summary>
    public class AesComponentLabeller : ILabelsComponents
    {
        public string GetTitle(int component)
        {
            return AesAudioHelpers.GetAesChannelLabel(AesAudioHelpers.GetAesChannelByParity(component));
        }

        public string GetShortLabel(int component)
        {
            return AesAudioHelpers.GetAesChannelShortLabel(AesAudioHelpers.GetAesChannelByParity(component));
        }
    }
}
