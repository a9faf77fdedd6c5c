/*
 * Pairs a cache key with a URI string; both can be replaced after construction.
 */
using BitmapImageCache;

namespace PRIRORA.GUIUtils.Images
{
    public class UriCachedImage : CachedImage
    {
        private string uri;

        public UriCachedImage(ImageDataCacheKey key, string uri) 
            : base(key)
        {
            Uri = uri;
        }

        /// <summary>
        /// The string is stored as given, without parsing or checks, so null or any text is
        /// accepted.
        /// </summary>
        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }
    }
}
