/*
 * Wraps a title object of any type for use as an axis entry, and uses the title's own ToString as
 * its text.
 */
namespace PRIRORA.DisplayUtils.DataProjection
{
    public class AxisEntry
    {
        private readonly object _title;

        public AxisEntry(object title)
        {
            _title = title;
        }

        public object Title { get { return _title; } }

        public override string ToString()
        {
            return Title.ToString();
        }
    }
}
