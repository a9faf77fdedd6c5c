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

        /// <summary>
        /// The longest label shown; a longer text is cut to this length. Zero shows it whole.
        /// </summary>
        public int MaxLabelLength { get; set; }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (!(e is TextValueEventArgs text)) return;
            string value = text.TxtValue;
            Label = MaxLabelLength > 0 && value.Length > MaxLabelLength ? value.Substring(0, MaxLabelLength) : value;
        }
    }
}
