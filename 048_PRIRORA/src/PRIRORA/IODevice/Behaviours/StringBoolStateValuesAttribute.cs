using System;

namespace PRIRORA.IODevice.Behaviours
{
    // Provides the state names that should represent on / off for a boolean parameter
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class StringBoolStateValuesAttribute : Attribute
    {
        /// <summary>
        /// Each state name is stored as given; neither is checked for null or for matching the
        /// other.
        /// </summary>
        public StringBoolStateValuesAttribute(string trueValue, string falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        public string TrueValue { get; }
        public string FalseValue { get; }
    }
}
