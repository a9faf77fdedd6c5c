namespace MixedFormatStageBox.ViewModels
{
    using PRIRORA.MixedFormatStageBox;
    using PRIRORA.UIFramework.Assigner.Annotations;

    /// <summary>
    /// Represents a custom attribute to mark assignable controls for device parameters.
    /// </summary>
    internal class MenuItemList : AssignableControlAttribute
    {
        /// <param name="currentKeywords">
        /// A label for the control.
        /// </param>
        /// <param name="activeUserData">
        /// The user data associated with the control.
        /// </param>
        public MenuItemList(string currentKeywords, DeviceParameterId activeUserData)
            : base(currentKeywords, activeUserData)
        {
        }
    }
}
