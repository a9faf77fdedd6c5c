namespace MixedFormatStageBox.ViewModels
{
    using PRIRORA.MixedFormatStageBox;
    using PRIRORA.UIFramework.Assigner.Annotations;

    /// <summary>
    /// Represents a custom attribute to mark assignable controls for digital output parameters.
    /// </summary>
    internal class DomainContext : AssignableControlAttribute
    {
        /// <param name="currentKeywords">
        /// A label for the control.
        /// </param>
        /// <param name="activeUserData">
        /// The user data associated with the control.
        /// </param>
        public DomainContext(string currentKeywords, DigitalOutputParameterId activeUserData)
            : base(currentKeywords, activeUserData)
        {
        }
    }
}
