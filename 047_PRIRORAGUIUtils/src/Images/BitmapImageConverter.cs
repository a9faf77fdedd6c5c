/*
 * Turns a bound value into a cached bitmap. A string value is an image path, and the converter
 * parameter gives its ImageCategory. Any other value is an EffectsRackType, and an FxImageType
 * parameter picks the banner, icon or small-screen banner table that holds its Fx path. The path
 * then goes to BitmapImageCache.GetImage. A missing path or image yields
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils.Images
{
    /// <summary>
    /// Image converter
    /// </summary>
    public class BitmapImageConverter : IValueConverter
    {
        #region Fields

        private static readonly BitmapImageConverter s_instance = new BitmapImageConverter();

        #endregion

        #region Properties
        /// <summary>
        /// Shared instance. The converter keeps no state between calls.
        /// </summary>
        public static BitmapImageConverter Instance => s_instance;

        #endregion

        #region Methods
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string imageUri = string.Empty;

            //
            // Get URI based on BitmapImageCache.ImageCategory
            //
            BitmapImageCache.ImageCategory category;

            if(value is string imageUriFromValue)
            {
                imageUri = imageUriFromValue;
                // The cast throws InvalidCastException if the parameter is not an ImageCategory.
                category = (BitmapImageCache.ImageCategory)parameter;
            }
            else
            {
                category = BitmapImageCache.ImageCategory.Fx;

                BitmapImageCache.FxImageType type = (BitmapImageCache.FxImageType)parameter;
                EffectsRackType effectHardwareType = (EffectsRackType)value;

                // Meter, SmallScreenMeter and Unset have no case, so the path stays empty and the
                // result is UnsetValue.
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
                }
                
            }

            // A failed TryGetValue sets imageUri to null, which this check also catches.
            if (string.IsNullOrWhiteSpace(imageUri))
            {
                return DependencyProperty.UnsetValue;
            }   

            // An absolute path such as C:\img\a.png is looked up as stored. A relative one such as
            // Dynamics\a.png is first joined to the category root.
            return BitmapImageCache.GetImage(category, imageUri, !ImageUriNeedsConverting(imageUri)) ?? DependencyProperty.UnsetValue;
        }

        private static bool ImageUriNeedsConverting(string cacheRef)
        {
            return Uri.TryCreate(cacheRef, UriKind.RelativeOrAbsolute, out Uri uriResult) && uriResult.IsAbsoluteUri;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}
