/*
 * Holds a scale string that is never null: the string constructor and the Value setter both
 * replace null with an empty string, and the parameterless constructor starts empty.
 */
using System;

namespace PRIRORA.DisplayUtils
{
    public class Scale
    {
        String scaleValue = "";

        public Scale()
        {
        }

        public Scale(string value)
        {
            if (value == null)
            {
                value = "";
            }
            scaleValue = value;
        }

        public string Value
        {
            get
            {
                return scaleValue;
            }

            set
            {
                if (value == null)
                {
                    value = "";
                }
                scaleValue = value;
            }
        }
    }
}
