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
        }

        public event EventHandler<StringListValueEventArgs> StringListDisplayListChanged;

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is StringListValueEventArgs list)
            {
                stringListDisplayList = list.StringListValue;
                StringListDisplayListChanged?.Invoke(this, list);
                OnPropertyChanged(nameof(StringListDisplayList));
            }
        }
    }
}
