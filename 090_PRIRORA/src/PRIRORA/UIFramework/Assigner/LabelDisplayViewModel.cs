using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Shows the text its function displays; the user cannot change it.
    /// </summary>
    public class LabelDisplayViewModel : AssignerControlViewModel
    {
        private string label = string.Empty;

        public string Label
        {
            get { return label; }
            private set
            {
                if (value == label) return;
                label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is TextValueEventArgs text) Label = text.TxtValue;
        }
    }
}
