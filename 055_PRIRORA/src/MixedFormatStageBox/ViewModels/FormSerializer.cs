namespace MixedFormatStageBox.ViewModels
{
    using PRIRORA.MixedFormatStageBox;
    using PRIRORA.UIFramework.Assigner.Annotations;

    /// <summary>
    /// Represents a custom attribute to mark assignable controls for analogue input line gain parameters.
    /// </summary>
    internal class FormSerializer : AssignableControlAttribute
    {
        /// <param name="currentKeywords">
        /// A label for the control.
        /// </param>
        /// <param name="activeUserData">
        /// The user data associated with the control.
        /// </param>
        public FormSerializer(string currentKeywords, AnalogueInputWithLineGainParameterId activeUserData)
            : base(currentKeywords, activeUserData)
        {
        }
    }
}
