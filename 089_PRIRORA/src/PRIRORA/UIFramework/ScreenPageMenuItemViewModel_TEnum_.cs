/*
 * A screen-page menu item bound to one value of a struct type, normally an enum, whose display
 * name comes from that value's Description attribute or, lacking one, its ToString text.
 */
using System.ComponentModel;
using System.Linq;

namespace PRIRORA.UIFramework
{
    public class ScreenPageMenuItemViewModel<TEnum> : ScreenPageMenuItemViewModel where TEnum : struct
    {
        private TEnum m_Item;

        public ScreenPageMenuItemViewModel(TEnum item)
        {
            Item = item;
            Name = GetDescription(item);
        }

        public TEnum Item
        {
            get => m_Item;
            private set => m_Item = value;
        }

        private string GetDescription(TEnum item)
        {

            // GetField looks up a field named by the value's ToString, so the value must be a
            // single named member; a combined or undefined value yields no field and the call
            // throws NullReferenceException.
            DescriptionAttribute[] descriptiveNames = (DescriptionAttribute[])item.GetType().GetField(item.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (!descriptiveNames.Any())
                return item.ToString();

            return descriptiveNames.First().Description;
        }
    }
}
