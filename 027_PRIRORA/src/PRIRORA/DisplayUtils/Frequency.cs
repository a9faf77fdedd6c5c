/*
 * Holds a frequency value that is never negative, because the setter clamps it.
 */
namespace PRIRORA.DisplayUtils
{
    public class Frequency
    {
        private double frequencyValue;

        public Frequency()
        {
        }

        public Frequency(double value)
        {
            this.Value = value;
        }

        public double Value
        {
            get => this.frequencyValue;
            set
            {
                // Negative input is stored as 0, for example -5 becomes 0. The value constructor
                // goes through this setter too.
                if (value < 0)
                {
                    value = 0;
                }

                this.frequencyValue = value;
            }
        }
    }
}
