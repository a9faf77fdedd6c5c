/*
 * Mutable wrapper around one double that starts at 0 when built without a value.
 */
namespace PRIRORA.DisplayUtils
{
    public class DbValue
    {
        private double dbV;

        public DbValue()
        {
        }

        public DbValue(double value)
        {
            dbV = value;
        }

        public double Value
        {
            get { return dbV; }
            set { dbV = value; }
        }
    }

}
