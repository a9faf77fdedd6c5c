/*
 * Wraps a soft-key function menu item as a menu node: the base node shows the item's DisplayName,
 * while a separate button label is kept and can be changed later with a property-change notice.
 */
using PRIRORA.NetworkTypes;
using SoftKeyFunctionMenuItem = PRIRORA.NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem;

namespace PRIRORA.UIFramework
{
    public class FunctionMenuListNode : MenuListNode
    {
        private readonly SoftKeyFunctionMenuItem m_item;

        private string m_buttonDisplayString;

        public FunctionMenuListNode(SoftKeyFunctionMenuItem item) : base(item.DisplayName)
        {
            // An empty ButtonDisplayName falls back to DisplayName; only string.Empty triggers
            // this, so a null ButtonDisplayName is stored as null.
            m_buttonDisplayString = item.ButtonDisplayName != string.Empty ? item.ButtonDisplayName : item.DisplayName;
            m_item = item;
        }

        public SoftKeyFunctionMenuItem Item => m_item;

        public string ButtonDisplayString
        {
            get => m_buttonDisplayString;
            set
            {
                m_buttonDisplayString = value;
                OnPropertyChanged("ButtonDisplayString");
            }
        }
    }
}
