/*
 * Reports whether a bound sequence holds at least one item of the Type passed as the converter
 * parameter, for one-way bindings, and exposes one shared converter through Instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    [ValueConversion(typeof(IEnumerable<object>), typeof(bool))]
    public class CollectionContainsObjectOfTypeConverter : IValueConverter
    {
        public CollectionContainsObjectOfTypeConverter() {}

        private static readonly CollectionContainsObjectOfTypeConverter s_instance = new CollectionContainsObjectOfTypeConverter();

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static CollectionContainsObjectOfTypeConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast relies on interface covariance, so a List<string> qualifies but a list
            // of value types such as List<int> does not, and that gives false.
            var list = value as IEnumerable<object>;
            var typeCompareTo = parameter as Type;

            if (typeCompareTo != null && list != null)
            {
                // Iterate over the loop
                foreach (var item in list)
                {
                    // IsInstanceOfType also matches derived types and interface implementations;
                    // the loop stops at the first match, and an empty sequence returns false.
                    if (typeCompareTo.IsInstanceOfType(item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
