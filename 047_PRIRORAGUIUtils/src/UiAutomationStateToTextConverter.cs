/*
 * Turns a UiAutomationState into a short status letter for display, applying the protect mask from
 * the shared base class but not the ready-and-safe mask. Ready and Active share one letter, the
 * two protect states share another, InSafe has its own and Safe shows as empty text. A non-state
 * input is logged and gives UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Diagnostics;
using PRIRORA.DisplayUtils.DynamicAutomation;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public class UiAutomationStateToTextConverter : UiAutomationStateConverter, IValueConverter
    {
        #region instance       
        /// <summary>
        /// Shared instance, used by ConvertToText and available to bindings.
        /// </summary>
        private static readonly UiAutomationStateToTextConverter s_instance = new UiAutomationStateToTextConverter();
        public static UiAutomationStateToTextConverter Instance { get { return s_instance;  } }
        #endregion

        #region text
        private const string ActiveText = "A";
        private const string ProtectText = "P";
        private const string SafeText = "S";
        #endregion

        public UiAutomationStateToTextConverter()
        {
        }

        #region IValueConverter Members

        public object Convert(
            Object value,
            Type targetType,                        //we expect this to be a string, but the value to convert must be an appropriate state 
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            UiAutomationState state;

            if (value is UiAutomationState)
            {
                state = (UiAutomationState)value;

                //now mask PhysicalProtect and InProtect ...
                if (ShowProtectAsOffAndInProtect(parameter, state))
                    state = UiAutomationState.Safe;

                // Example: InProtect with parameter "ShowProtectAsOff" is masked to Safe above and
                // returns an empty string; without the parameter it returns "P".
                switch (state)
                {
                    case UiAutomationState.Safe: return "";
                    case UiAutomationState.Ready: return ActiveText;
                    case UiAutomationState.Active: return ActiveText;
                    case UiAutomationState.PhysicalProtect:
                    case UiAutomationState.InProtect: return ProtectText;
                    case UiAutomationState.InSafe: return SafeText;
                }

                // Reached only for a state the switch does not cover; the "?" still shows on
                // screen, unlike UnsetValue.
                AssistantSite.windowID.TraceEvent(TraceEventType.Error, 0, string.Format("UiAutomationStateToTextConverter: cannot find text for value {0}.", state));
                return "?";
            }

            AssistantSite.windowID.TraceEvent(TraceEventType.Error, 0, "UiAutomationStateToTextConverter: Cannot convert this input value to a text string.");
            return DependencyProperty.UnsetValue;                       
        }

        public object ConvertBack(
            Object value,
            Type targetType,  //expect this to be UiAutomationState but this is not used as we are converting from a string- too many to convert over!
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            //this is a one way converter- shouldn't really be used in bindings
            AssistantSite.windowID.TraceEvent(TraceEventType.Error, 0, "UiAutomationStateToTextConverter: Cannot convert back.");
            // Returns null rather than UnsetValue.
            return null;
        }
        #endregion

        //helper converters
        public static string ConvertToText(UiAutomationState state, string param = null)            
        {
            // Because state is always a UiAutomationState here, Convert returns a string and never
            // UnsetValue, so the cast does not yield null.
            var asObj = Instance.Convert(state, typeof(object), param, CultureInfo.CurrentCulture);
            return asObj as String;            
        }        
    }
}
