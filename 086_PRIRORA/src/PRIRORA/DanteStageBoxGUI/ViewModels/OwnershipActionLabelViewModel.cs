/*
 * Maps an ownership state to a short action label ("Own", "Take", "Release" or empty) and keeps
 * that label current. The constructor subscribes to the enum control's ValueChanged event and then
 * sets the first label from the control's current value. Each later change reads the sender's
 * Value, maps it through GetActionText and stores the result in Value, which raises
 * PropertyChanged.
 */
using System;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    /// <summary>Displays the current Ownership state action.</summary>
    public sealed class OwnershipActionLabelViewModel : ViewModel
    {
        private string _value;

        /// <summary>
        /// Creates a instance of <see cref="OwnershipActionLabelViewModel"/>.
        /// </summary>
        public OwnershipActionLabelViewModel(EnumAssignerControlViewModel<OwnershipState> ownershipStateViewModel)
        {
            // Subscribing before the first UpdateValue lets later changes refresh the label.
            ownershipStateViewModel.ValueChanged += OnOwnershipStateChanged;
            UpdateValue(ownershipStateViewModel.Value);
        }

        private static string GetActionText(OwnershipState ownershipState)
        {
            switch (ownershipState)
            {
                case OwnershipState.None:
                    return string.Empty;
                case OwnershipState.Owned:
                    return "Own";
                case OwnershipState.Taken:
                    return "Take";
                case OwnershipState.Released:
                    return "Release";
                default:
                    // Any state outside the four listed cases throws, so a new OwnershipState
                    // member needs a case here.
                    throw new ArgumentOutOfRangeException("ownershipState");
            }
        }

        /// <summary>
        /// Gets the current action indicating the Ownership state.
        /// </summary>
        public string Value
        {
            get { return _value; }
            private set
            {
                // PropertyChanged fires only when the label text actually differs.
                if (_value == value)
                    return;
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        private void UpdateValue(OwnershipState ownershipState)
        {
            Value = GetActionText(ownershipState);
        }

        private void OnOwnershipStateChanged(object sender, EventArgs e)
        {
            // Precondition: the sender must be an EnumAssignerControlViewModel<OwnershipState>, or
            // this cast throws.
            UpdateValue(((EnumAssignerControlViewModel<OwnershipState>)sender).Value);
        }
    }
}
