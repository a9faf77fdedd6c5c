using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Shows the name of the value of an enum function of any enum type, e.g. a channel's
    /// "Mic" / "Line" selection.
    /// </summary>
    public class EnumValueNameAssignerControlViewModel : AssignerControlViewModel
    {
        private string valueName = string.Empty;

        public string ValueName
        {
            get { return valueName; }
            private set
            {
                if (value == valueName) return;
                valueName = value;
                OnPropertyChanged(nameof(ValueName));
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is EnumValueEventArgs enumArgs) ValueName = enumArgs.EnumValueName;
        }
    }
}
