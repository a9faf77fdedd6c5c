using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo.Ownership
{
    /// <summary>
    /// An identifier associated with a specific ownership domain.
    /// </summary>
    [VersionOneFeature]
    public enum DomainId : uint
    {
        /// <summary>
        /// Parameters that belong to the device rather than any specific entity or component.
        /// </summary>
        Device = 0,

        /// <summary>
        /// Parameters that belong to a specific analogue input channel entity or component.
        /// </summary>
        [Indexed(true)] AnalogueInputChannel = 1,

        /// <summary>
        /// Parameters that belong to a specific GPO channel entity or component.
        /// </summary>
        [Indexed(true)] Gpo = 2,

        /// <summary>
        /// Parameters that belong to a specific digital input channel entity or component.
        /// </summary>
        [Indexed(true)] DigitalInputChannel = 3
    }
}
