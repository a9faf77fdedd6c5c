/*
 * Maps a UiAutomationState to a brush from one of three sets: a gradient background fill, a text
 * foreground, and a solid colour derived from the fill. The static constructor looks up every
 * brush once in the application resources and stores it by brush kind and state; the three public
 * instances differ only in which set they read. A shared base class lets a string parameter make
 * protect states, or ready and in-safe states, display as Safe before the lookup, and the text
 * converter uses the same base.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.Generic;
using PRIRORA.Severity;
using System.Diagnostics;
using System.Globalization;
using PRIRORA.DisplayUtils.DynamicAutomation;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public abstract class UiAutomationStateConverter
    {
        protected UiAutomationStateConverter() { }

        /// <summary>
        /// True only for Ready or InSafe with the parameter "ShowReadyAndSafeAsOff".
        /// </summary>
        protected static bool ShowReadyAndSafeAsOffAndInReadyOrSafe(object parameter, UiAutomationState state)
        {
            return (state == UiAutomationState.Ready || state == UiAutomationState.InSafe) && StringParameterExists(parameter, "ShowReadyAndSafeAsOff");
        }

        /// <summary>
        /// True only for InProtect or PhysicalProtect with the parameter "ShowProtectAsOff";
        /// because the parameter is one string, at most one of the two masks can apply per call.
        /// </summary>
        protected static bool ShowProtectAsOffAndInProtect(object parameter, UiAutomationState state)
        {
            return (state == UiAutomationState.InProtect || state == UiAutomationState.PhysicalProtect) && StringParameterExists(parameter, "ShowProtectAsOff");
        }

        //returns true if the string parameter is the one we are looking for
        protected static bool StringParameterExists(object param, string stringParamName)
        {
            // A non-string parameter becomes null and never matches; the comparison ignores case,
            // so "showprotectasoff" matches too.
            var asStr = param as string;

            return !String.IsNullOrWhiteSpace(asStr) && String.Equals(asStr, stringParamName, StringComparison.InvariantCultureIgnoreCase);
        }
    }
    
    public class UiAutomationStateToBrushConverter : UiAutomationStateConverter, IValueConverter
    {
        /// <summary>
        /// Reports resource lookup failures during type initialization; Convert reports through a
        /// different trace source.
        /// </summary>
        private static SeverityTraceSource s_trace = new SeverityTraceSource("UiAutomationStateToBrushConverter");


        #region instances

        /// <summary>
        /// The outer key is the brush kind and the inner key the state; filled once by the static
        /// constructor and only read afterwards.
        /// </summary>
        private static readonly Dictionary<BrushType, Dictionary<UiAutomationState, Brush>> s_brushes =
            new Dictionary<BrushType, Dictionary<UiAutomationState, Brush>>();

        /// <summary>
        /// Six states mapped to fill resource keys; each fill that is found supplies both the
        /// BgndFill and the SolidColour entry.
        /// </summary>
        private static readonly Dictionary<UiAutomationState, string> s_fillResourceNames =
            new Dictionary< UiAutomationState, string>
            {
                {UiAutomationState.Safe, BroadcastFills.TransparentKey},
                {UiAutomationState.Ready, BroadcastFills.GrassGreenKey},
                {UiAutomationState.Active, BroadcastFills.RedKey},
                {UiAutomationState.PhysicalProtect, BroadcastFills.PurpleKey},
                {UiAutomationState.InProtect, BroadcastFills.OrangeKey},
                {UiAutomationState.InSafe, BroadcastFills.BlueKey}
            };

        /// <summary>
        /// Safe uses the standard foreground resource and every other state the same grey resource.
        /// </summary>
        private static readonly Dictionary<UiAutomationState, string> s_foregroundResourceNames =
            new Dictionary< UiAutomationState, string>
            {
                {UiAutomationState.Safe, "StandardForegroundTextBrush"},
                {UiAutomationState.Ready, "SolidBrush.MediumDarkGrey"},
                {UiAutomationState.Active, "SolidBrush.MediumDarkGrey"},
                {UiAutomationState.PhysicalProtect, "SolidBrush.MediumDarkGrey"},
                {UiAutomationState.InProtect, "SolidBrush.MediumDarkGrey"},
                {UiAutomationState.InSafe, "SolidBrush.MediumDarkGrey"}
            };

        #endregion

        private readonly BrushType brushType;

        /// <summary>
        /// BgndFill and SolidColour are both built from the fill resources, TextFgnd from the
        /// foreground ones.
        /// </summary>
        enum BrushType { BgndFill, TextFgnd, SolidColour };

        /// <summary>
        /// Application.Current must exist and already hold these resources when the type is first
        /// used; the lookups run only once, so a resource added later is never picked up.
        /// </summary>
        static UiAutomationStateToBrushConverter()
        {
            //intialise         
            foreach(var type in Enum.GetValues(typeof(BrushType))){
                s_brushes.Add((BrushType)type, new Dictionary<UiAutomationState, Brush>());
            }
                       
            //each brush type has a unique value for these dictionaries...
            foreach(var stateAndFillResourceName in s_fillResourceNames)
            {
                LinearGradientBrush fillBrush;
                // The fill resource must be a LinearGradientBrush; any other brush type is treated
                // as missing.
                if ((fillBrush = Application.Current.TryFindResource(stateAndFillResourceName.Value) as LinearGradientBrush) != null)
                {
                    s_brushes[BrushType.BgndFill].Add(stateAndFillResourceName.Key, fillBrush);
                    s_brushes[BrushType.SolidColour].Add(stateAndFillResourceName.Key, fillBrush.ToSolidColourBrush());
                }
                else
                {
                    // A missing fill leaves that state out of both the fill and solid sets, so
                    // Convert later logs and returns UnsetValue for it.
                    s_trace.TraceEvent( TraceEventType.Error, 0, "Cannot find Fill Brush resource " + stateAndFillResourceName.Value); 
                }                
            }

           foreach(var stateAndFgndResourceName in s_foregroundResourceNames) //will add to the brush type pairs- that why the brush type loop has to be first
           {
                Brush fgndBrush;
                if ((fgndBrush = Application.Current.TryFindResource(stateAndFgndResourceName.Value) as Brush) != null)
                {
                    s_brushes[BrushType.TextFgnd].Add(stateAndFgndResourceName.Key, fgndBrush);
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, "Cannot find Brush resource " + stateAndFgndResourceName.Value); 
                }
           }
        }

        /// <summary>
        /// Private, so only the three static instances exist.
        /// </summary>
        private UiAutomationStateToBrushConverter(BrushType brushType)
        {
            this.brushType = brushType;
        }

        //convenient public static instances
        public static UiAutomationStateToBrushConverter FgndLabelInstance
        {
            get { return s_fgndLabelInstance; }
        }

        private static readonly UiAutomationStateToBrushConverter s_fgndLabelInstance = new UiAutomationStateToBrushConverter( BrushType.TextFgnd);

        public static UiAutomationStateToBrushConverter BgndFillInstance
        {
            get { return s_bgndFillInstance; }
        }

        private static readonly UiAutomationStateToBrushConverter s_bgndFillInstance = new UiAutomationStateToBrushConverter(BrushType.BgndFill);

        public static UiAutomationStateToBrushConverter SolidColourInstance
        {
            get { return s_solidColourInstance; }
        }
        private static readonly UiAutomationStateToBrushConverter s_solidColourInstance = new UiAutomationStateToBrushConverter(BrushType.SolidColour);


        #region IValueConverter Members

        public object Convert(
            Object value,
            Type targetType,                        //we expect this to be a Brush, but the value to convert must be an appropriate state 
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            UiAutomationState state;
            Brush resultBrush;

            if (value is UiAutomationState)
            {
                state = (UiAutomationState)value;
                // Protect masking runs first, and a state turned into Safe here cannot match the
                // ready check below. Example: InProtect with parameter "ShowProtectAsOff" on
                // BgndFillInstance yields the brush stored under BroadcastFills.TransparentKey.
                if (ShowProtectAsOffAndInProtect(parameter, state))
                    state = UiAutomationState.Safe;

                if(ShowReadyAndSafeAsOffAndInReadyOrSafe(parameter, state))                
                    state = UiAutomationState.Safe;                

                if (s_brushes[brushType].TryGetValue(state, out resultBrush))                
                    return resultBrush;                
                else
                {
                    AssistantSite.windowID.TraceEvent( TraceEventType.Error, 0, string.Format("UiAutomationStateToBrushConverter: cannot find brush for value {0} in {1} converter.", state, brushType));                           
                    return DependencyProperty.UnsetValue;
                }
            }            

            AssistantSite.windowID.TraceEvent( TraceEventType.Error, 0, "UiAutomationStateToBrushConverter: Cannot convert this input value to a brush.");                           
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(
            Object value,
            Type targetType,  //expect this to be UiAutomationState but this is not used as we are converting from a brush- too many to convert over!
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            //this is a one way converter- shouldn't really be used in bindings
            AssistantSite.windowID.TraceEvent( TraceEventType.Error, 0, "UiAutomationStateToBrushConverter: Cannot convert back.");                           
            // Returns null rather than UnsetValue.
            return null;
        }
        #endregion

        //helper converters
        public static Brush ConvertToSolidColour(UiAutomationState state, string param = null)
        {
            // The as cast turns an UnsetValue result into null, so callers get null when no brush
            // was found for the state.
            return SolidColourInstance.Convert(state, typeof(object), param, CultureInfo.CurrentCulture) as Brush;
        }
    }
}
