namespace MixedFormatStageBox.ViewModels
{
    using PRIRORA.MixedFormatStageBox;
    using PRIRORA.UIFramework.Assigner.Annotations;

    /// <summary>
    /// Represents a custom attribute to mark assignable controls for analogue output parameters.
    /// </summary>
    internal class ResourceCollection : AssignableControlAttribute
    {
        /// <param name="currentKeywords">
        /// A label for the control.
        /// </param>
        /// <param name="activeUserData">
        /// The user data associated with the control.
        /// </param>
        public ResourceCollection(string currentKeywords, AnalogueOutputParameterId activeUserData)
            : base(currentKeywords, activeUserData)
        {
        }
    }
}
