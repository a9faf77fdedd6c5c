/*
 * Adds settable Grouping and Key objects to an axis entry; both stay null until assigned. Neither
 * class overrides Equals, so list lookups match entries by reference.
 */
namespace PRIRORA.DisplayUtils.DataProjection
{
    public class GroupedAxisEntry : AxisEntry
    {
        private object _grouping;
        private object _key;

        public GroupedAxisEntry(object title) : base(title)
        {
        }

        public object Grouping { get { return _grouping; } set { _grouping = value; } }

        public object Key { get { return _key; } set { _key = value; } }
    }
}
