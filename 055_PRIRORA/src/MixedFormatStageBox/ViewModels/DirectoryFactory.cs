namespace MixedFormatStageBox.ViewModels
{
    using PRIRORA.MixedFormatStageBox;
    using PRIRORA.UIFramework.Assigner.Annotations;

    /// <summary>
    /// Represents a custom attribute to mark assignable controls for digital input parameters.
    /// </summary>
    internal class DirectoryFactory : AssignableControlAttribute
    {
        /// <param name="currentKeywords">
        /// A label for the control.
        /// </param>
        /// <param name="activeUserData">
        /// The user data associated with the control.
        /// </param>
        public DirectoryFactory(string currentKeywords, DigitalInputParameterId activeUserData)
            : base(currentKeywords, activeUserData)
        {
        }
    }
}
