using System;
using System.Windows.Media.Imaging;

namespace PRIRORA.GUIUtils.Images
{
    /// <summary>
    /// Provides methods to obtain image objects
    /// </summary>
    public static class BitmapImageEx
    {
        #region Methods

        /// <summary>
        /// Returns a frozen <see cref="BitmapImage"/> based on from the given URI
        /// </summary>
        /// <param name="uriStr">URI path</param>
        /// <returns>Bitmap based on URI parameter</returns>
        public static BitmapImage MakeFrozenBitmapImage(string uriStr)
        {
            // The image is decoded from UriSource. A relative string is resolved by WPF rather
            // than against the cache's category folders.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(uriStr, UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            // Frozen so the bitmap can be used from threads other than the one that created it.
            bitmap.Freeze();

            return bitmap;
        }

        #endregion

    }
}
