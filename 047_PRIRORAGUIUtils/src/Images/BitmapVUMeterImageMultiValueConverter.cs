using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils.Images
{
    #region  BitmapVUMeterImageMultiValueConverter

    /// <summary>
    /// MultiValueConverter for generating meter images
    /// Multibinding Parameters:
    /// [0] - EffectHardwareType
    /// [1] - FxImageRole  (Defines the file type specified in the BitmapImageCache) (Mobile, desktop, etc)
    /// [2] - Meter Led status (On, Off, etc)
    /// [3] - Image part (Background or Foreground)
    /// </summary>
    public class BitmapVUMeterImageMultiValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// One shared instance for use from bindings. Every call works only from its arguments.
        /// </summary>
        private static readonly BitmapVUMeterImageMultiValueConverter s_instance = new BitmapVUMeterImageMultiValueConverter();

        public static BitmapVUMeterImageMultiValueConverter Instance
        {
            get { return s_instance; }

        }

        /// <summary>
        /// Convert the parameters sent in to a BitmapImage
        /// - Parameters here must be set parsed as an array of objects.
        ///     First parameter must be EffectsRackType, then a BitmapImageCache.FxImageType, then LedStatus, then BitmapImageCache.FxImagePartType
        /// </summary>
        /// <param name="values">Values need to be in this order: EffectsRackType, BitmapImageCache.FxImageType, then LedStatus, then BitmapImageCache.FxImagePartType</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var imageUri = string.Empty;
            //
            // Get URI based on BitmapImageCache.ImageCategory
            //
            var category = BitmapImageCache.ImageCategory.Fx;

            // Only two values are checked here. The meter types also read values[2] and values[3],
            // so a binding with fewer than four values throws IndexOutOfRangeException for those
            // types.
            if (values == null || values.Length < 2)
            {
                return DependencyProperty.UnsetValue;
            }

            EffectsRackType effectHardwareType;
            BitmapImageCache.FxImageType type;

            if (values[0] is EffectsRackType)
            {
                effectHardwareType = (EffectsRackType)values[0];
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }

            if (values[1] is BitmapImageCache.FxImageType)
            {
                type = (BitmapImageCache.FxImageType)values[1];
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }

            switch (type)
            {
                case BitmapImageCache.FxImageType.Banner:
                    FxImageBanners.UriDictionary.TryGetValue(effectHardwareType, out imageUri);
                    break;

                case BitmapImageCache.FxImageType.Icon:
                    FxImageIcons.UriDictionary.TryGetValue(effectHardwareType, out imageUri);
                    break;

                case BitmapImageCache.FxImageType.SmallScreenBanner:
                    FxSmallScreenImageBanners.UriDictionary.TryGetValue(effectHardwareType, out imageUri);
                    break;

                case BitmapImageCache.FxImageType.SmallScreenMeter:
                case BitmapImageCache.FxImageType.Meter:
                    // Meter paths depend on the LED state and the layer as well as the rack type,
                    // so they come from the paired dictionaries through GenerateAspect.
                    imageUri = GenerateAspect(effectHardwareType, type, values[2], values[3]);
                    break;
            }

            // Empty strings in the dictionaries, used for Unknown and Off, end up here and show no
            // image instead of failing a lookup.
            if (string.IsNullOrWhiteSpace(imageUri))
            {
                return DependencyProperty.UnsetValue;
            }

            // Meter dictionary entries are paths relative to the Fx root, so they are joined to
            // that root before lookup.
            return BitmapImageCache.GetImage(category, imageUri, !ImageUriNeedsConverting(imageUri)) ?? DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack returns UnsetValue for every target, which leaves the sources unchanged.
            // It does not throw.
            global::GUIUtils.GuiTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                "BitmapImageMultiValueConverter: ConvertBack not supported");

            object[] convertedObjects = new object[targetType.Length];
            for (int i = 0; i < convertedObjects.Length; i++)
            {
                convertedObjects[i] = DependencyProperty.UnsetValue;
            }

            return convertedObjects;
        }

        /// <summary>
        /// Check if image path is absolute or relative
        /// </summary>
        /// <param name="cacheRef">Path used to check if absolute or relative</param>
        /// <returns>Return if image path is absolute or relative</returns>
        private static bool ImageUriNeedsConverting(string cacheRef)
        {
            return Uri.TryCreate(cacheRef, UriKind.RelativeOrAbsolute, out Uri uriResult) && uriResult.IsAbsoluteUri;
        }

        /// <summary>
        /// Generate string path from parameters
        /// </summary>
        /// <param name="hardwareType">Signal processor hardware type.</param>
        /// <param name="type">Meter image category definition.</param>
        /// <param name="isMeterOn">The value reporting the state of the LED meter.</param>
        /// <param name="imageType">Used in determining what image is being used (Background or Foreground)</param>
        /// <returns>Generated image path based on parameters</returns>
        private string GenerateAspect(EffectsRackType hardwareType, BitmapImageCache.FxImageType type, object isMeterOn, object imageType)
        {
            // Returns an empty string when the LED state is neither On nor Off, or when either
            // argument is null or of the wrong type. Convert then returns UnsetValue.
            string imageUri = string.Empty;
            if (isMeterOn != null)
            {
                if (isMeterOn is LedStatus meterOn)
                {
                    if (imageType != null)
                    {
                        if (imageType is BitmapImageCache.FxImagePartType partType)
                        {
                            // On Background
                            if (meterOn == LedStatus.On && partType == BitmapImageCache.FxImagePartType.Background)
                            {
                                if (type == BitmapImageCache.FxImageType.Meter) { FxImageMeters.UriMeterOnBackgroundDictionary.TryGetValue(hardwareType, out imageUri); }
                                if (type == BitmapImageCache.FxImageType.SmallScreenMeter) { FxSmallScreenMeters.UriSCMeterOnBackgroundDictionary.TryGetValue(hardwareType, out imageUri); }
                            }
                            // On Forground
                            if (meterOn == LedStatus.On && partType == BitmapImageCache.FxImagePartType.Foreground)
                            {
                                if (type == BitmapImageCache.FxImageType.Meter) { FxImageMeters.UriMeterOnForegroundDictionary.TryGetValue(hardwareType, out imageUri); }
                                if (type == BitmapImageCache.FxImageType.SmallScreenMeter) { FxSmallScreenMeters.UriSCMeterOnForegroundDictionary.TryGetValue(hardwareType, out imageUri); }
                            }
                            if (meterOn == LedStatus.Off && partType == BitmapImageCache.FxImagePartType.Background)
                            {
                                if (type == BitmapImageCache.FxImageType.Meter) { FxImageMeters.UriMeterOffBackgroundDictionary.TryGetValue(hardwareType, out imageUri); }
                                if (type == BitmapImageCache.FxImageType.SmallScreenMeter) { FxSmallScreenMeters.UriSCMeterOffBackgroundDictionary.TryGetValue(hardwareType, out imageUri); }
                            }
                            if (meterOn == LedStatus.Off && partType == BitmapImageCache.FxImagePartType.Foreground)
                            {
                                if (type == BitmapImageCache.FxImageType.Meter) { FxImageMeters.UriMeterOffForegroundDictionary.TryGetValue(hardwareType, out imageUri); }
                                if (type == BitmapImageCache.FxImageType.SmallScreenMeter) { FxSmallScreenMeters.UriSCMeterOffForegroundDictionary.TryGetValue(hardwareType, out imageUri); }
                            }
                        }
                    }
                }
            }
            return imageUri;
        }
    }
    #endregion  BitmapVUMeterImageMultiValueConverter


    #region  FX_Meters_VPI11

    /// <summary>
    /// Relative meter paths for the small-screen layout, one dictionary for each combination of
    /// On/Off and background/foreground. A rack type missing from the dictionary gives an empty
    /// path.
    /// </summary>
    public static class FxSmallScreenMeters
    {
        #region Fields

        #endregion

        #region Properties
        //
        // SmallScreen Meter Images
        //
        public static System.Collections.Generic.Dictionary<EffectsRackType, string> UriSCMeterOnBackgroundDictionary
        { get; private set; }
        /// <summary>
        /// Dictionary of Small Screen Meter image URIs, keyed by EffectsRackType.
        /// </summary>
        public static System.Collections.Generic.Dictionary<EffectsRackType, string> UriSCMeterOnForegroundDictionary
        { get; private set; }
        public static System.Collections.Generic.Dictionary<EffectsRackType, string> UriSCMeterOffBackgroundDictionary
        { get; private set; }
        public static System.Collections.Generic.Dictionary<EffectsRackType, string> UriSCMeterOffForegroundDictionary
        { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Static constructor.
        /// </summary>
        static FxSmallScreenMeters()
        //
        // (Re)fill dictionaries for all FX image categories with unknown/undefined images.
        //      Note: some categories will end up with more than just an "Unknown" image.
        //
        {
            //
            // Add Small Screen special images
            //
            UriSCMeterOnBackgroundDictionary = new System.Collections.Generic.Dictionary<EffectsRackType, string>
        {
            {EffectsRackType.Unknown, ""},
            {EffectsRackType.Off, ""},
            {EffectsRackType.VPI, "Dynamics\\BusCompressor\\SS57_BusComp_Meter1_BG.png"},
        };
            // Each of the four dictionaries must hold the same set of keys, so the background and
            // foreground layers resolve together.
            UriSCMeterOnForegroundDictionary = new System.Collections.Generic.Dictionary<EffectsRackType, string>
        {
            {EffectsRackType.Unknown, ""},
            {EffectsRackType.Off, ""},
            {EffectsRackType.VPI, "Dynamics\\BusCompressor\\SS57_BusComp_Meter1_FG.png"},
        };
            UriSCMeterOffBackgroundDictionary = new System.Collections.Generic.Dictionary<EffectsRackType, string>
        {
            {EffectsRackType.Unknown, ""},
            {EffectsRackType.Off, ""},
            {EffectsRackType.VPI, "Dynamics\\BusCompressor\\SS57_BusComp_Meter0_BG.png"},
        };
            UriSCMeterOffForegroundDictionary = new System.Collections.Generic.Dictionary<EffectsRackType, string>
        {
            {EffectsRackType.Unknown, ""},
            {EffectsRackType.Off, ""},
            {EffectsRackType.VPI, "Dynamics\\BusCompressor\\SS57_BusComp_Meter0_FG.png"},
        };
        }
        #endregion Methods

    }
    #endregion  FX_Meters_VPI11

    #region  FX_Meter_ImageURIs

    /// <summary>
    /// Meter image paths for the normal layout, one dictionary for each combination of On/Off and
    /// background/foreground. Paths are relative to the Fx image root.
    /// </summary>
    public static class FxImageMeters
    {
        #region Fields

        #endregion

        #region Properties

        /// Meter Images
        public static System.Collections.Generic.Dictionary<EffectsRackType, string> UriMeterOnBackgroundDictionary
        { get; private set; }
        public static System.Collections.Generic.Dictionary<EffectsRackType, string> UriMeterOnForegroundDictionary
        { get; private set; }
        public static System.Collections.Generic.Dictionary<EffectsRackType, string> UriMeterOffBackgroundDictionary
        { get; private set; }
        public static System.Collections.Generic.Dictionary<EffectsRackType, string> UriMeterOffForegroundDictionary
        { get; private set; }

        #endregion

        #region Methods
        /// Static constructor.
        static FxImageMeters()
        //
        // (Re)fill dictionaries for all FX image categories with unknown/undefined images.
        //      Note: some categories will end up with more than just an "Unknown" image.
        //
        {
            //
            // Others - VPI
            //
            UriMeterOnBackgroundDictionary = new System.Collections.Generic.Dictionary<EffectsRackType, string>
        {
            {EffectsRackType.Unknown, ""},
            {EffectsRackType.Off, ""},
            {EffectsRackType.VPI, "Dynamics\\BusCompressor\\BusComp_Meter1_BG.png"},
        };
            UriMeterOnForegroundDictionary = new System.Collections.Generic.Dictionary<EffectsRackType, string>
        {
            {EffectsRackType.Unknown, ""},
            {EffectsRackType.Off, ""},
            {EffectsRackType.VPI, "Dynamics\\BusCompressor\\BusComp_Meter1_FG.png"},
        };
            UriMeterOffBackgroundDictionary = new System.Collections.Generic.Dictionary<EffectsRackType, string>
        {
            {EffectsRackType.Unknown, ""},
            {EffectsRackType.Off, ""},
            {EffectsRackType.VPI, "Dynamics\\BusCompressor\\BusComp_Meter0_BG.png"},
        };
            UriMeterOffForegroundDictionary = new System.Collections.Generic.Dictionary<EffectsRackType, string>
        {
            {EffectsRackType.Unknown, ""},
            {EffectsRackType.Off, ""},
            {EffectsRackType.VPI, "Dynamics\\BusCompressor\\BusComp_Meter0_FG.png"},
        };
        }
        #endregion Methods

    }
    #endregion  FX_Meter_ImageURIs
}
