/*
 * Wraps a settable list of Frequency objects that starts empty rather than null.
 */
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
    public class FrequencyList
    {
        public FrequencyList()
        {
            this.List = new List<Frequency>();
        }

        public List<Frequency> List { get; set; }
    }
}
