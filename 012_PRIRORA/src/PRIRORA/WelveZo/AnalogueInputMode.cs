using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Available modes of operation for Analogue inputs
    /// </summary>
    [OriginalFeature]
    public enum AnalogueInputMode
    {
        /// <summary>
        /// Mic signal.
        /// </summary>
        Mic,

        /// <summary>
        /// Line signal.
        /// </summary>
        Line
    }
}
