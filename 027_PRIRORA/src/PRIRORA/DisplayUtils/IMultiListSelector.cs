using System;
using System.Collections;

namespace PRIRORA.DisplayUtils
{
    public interface IMultiListSelector
    {
        //give the index of one of the already created ControllerListViewCollection
        //we manage multiple lists and when one is selected we need the other one to get a new selection
        void RefreshSelections(int listIndex, IList added, IList removed);
        event EventHandler SelectionsChanged;
    }
}
