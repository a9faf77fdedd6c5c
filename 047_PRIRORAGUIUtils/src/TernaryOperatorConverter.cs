/*
 * Picks one of two bound values using a bound boolean, like the conditional operator in markup:
 * the first value is the condition, the second is returned when it is true and the third when it
 * is false. A wrong value count or a non-bool condition is logged and gives UnsetValue. The file
 * also declares an attribute in the GUIUtils namespace.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Diagnostics;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class TernaryOperatorConverter : IMultiValueConverter
    {
        public TernaryOperatorConverter()
        {            
        }

        //public static final instance
        private static readonly TernaryOperatorConverter s_instance = new TernaryOperatorConverter();
        public static TernaryOperatorConverter Instance { get { return s_instance; } }

        #region IMultiValueConverter Members

        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture) 
        {
            object convertedVal = DependencyProperty.UnsetValue;

            // Example: {true, "On", "Off"} gives "On" and {false, "On", "Off"} gives "Off"; a
            // two-element or null array is logged and gives UnsetValue.
            if (values != null && values.Length == 3)
            {
                bool input;
                if (values[0] is bool)
                    input = (bool)values[0];
                else
                {
                    GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, "TernaryOperatorConverter: 1st value must be a bool");                           
                    return convertedVal;
                }

                // The chosen value is returned as is, without conversion to targetType.
                convertedVal = input ? values[1] : values[2];
            }
            else
                GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, "TernaryOperatorConverter: invalid values specified");       
            
            return convertedVal;
            
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            //this is a one way converter- shouldn't really be used in bindings
            GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, "TernaryOperatorConverter: ConvertBack not supported");                        
            // Returns null, not an array of UnsetValue.
            return null;
        }
        #endregion IMultiValueConverter Members
    }
}

namespace GUIUtils
{
    //to allow for the use of localisation
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The string argument is accepted and discarded; the attribute holds no data.
        /// </summary>
        public AssemblyInfoAttribute(String str){}
    }
    
}
