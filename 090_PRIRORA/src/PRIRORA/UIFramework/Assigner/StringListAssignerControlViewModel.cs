using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Shows the list of strings its function displays.
    /// </summary>
    public class StringListAssignerControlViewModel : AssignerControlViewModel
    {
        private List<string> stringListDisplayList;

        public List<string> StringListDisplayList
        {
            get { return stringListDisplayList; }
            private set
            {
                stringListDisplayList = value;
                StringListDisplayListChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(StringListDisplayList));
            }
        }

        public event EventHandler StringListDisplayListChanged;

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is StringListValueEventArgs list) StringListDisplayList = list.StringListValue;
        }
    }
}
