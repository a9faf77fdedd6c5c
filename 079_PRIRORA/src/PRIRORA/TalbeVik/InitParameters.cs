/*
 * Holds named, typed values handed to every init step, stored as wrapped setting values and read
 * back by name and type.
 */
namespace PRIRORA.TalbeVik
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using global::TalbeVik;

    public class InitParameters
    {
        private readonly Dictionary<string, ISettingValue> parameters = new Dictionary<string, ISettingValue>();

        public InitParameters()
        {
        }

        public void AddParameter<T>(string name, T parameter)
        {
            // Adding the same name again replaces the earlier value and its type.
            parameters[name] = new SettingValue<T>(parameter);
        }

        public bool TryGetParameter<T>(string name, out T value)
        {
            ISettingValue found;
            bool rv;
            if (parameters.TryGetValue(name, out found))
            {
                try
                {
                    // A missing name returns false with the default value, while a stored value
                    // that cannot be read as T raises InvalidCastException naming the parameter
                    // and both types, instead of returning false.
                    value = found.GetValue<T>();
                    rv = true;
                }
                catch (InvalidCastException)
                {
                    throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot get parameter {0} of type {1} as type {2}", name, found.GetValueType(), typeof(T)));
                }
            }
            else
            {
                value = default(T);
                return false;
            }
            return rv;
        }

        public void Print(StringBuilder stringBuilder)
        {
            foreach (KeyValuePair<string, ISettingValue> kvp in parameters)
            {
                // Writes one line per parameter, as name: (type) value, in dictionary order.
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}: ({1}) {2}", kvp.Key, kvp.Value.GetValueType(), kvp.Value.GetValueString()).AppendLine();
            }
        }
    }
}
