namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// Contextualises the capabilities of <see cref="Parameter"/>.
    /// </summary>
    public interface IControlsParameter
    {
        /// <summary>
        /// Capabilities that are being controlled by this <see cref="IControlsParameter"/>.
        /// </summary>
        ControllerCapabilities Capabilities { get; }
    }
}
