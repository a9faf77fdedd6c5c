/*
 * Base type that carries an image's cache key, which stays settable after construction; subclasses
 * add further data about the image.
 */
using BitmapImageCache;

namespace PRIRORA.GUIUtils.Images
{
    public class CachedImage
    {
        private  ImageDataCacheKey key;

        public CachedImage(ImageDataCacheKey key)
        {
            Key = key;
        }

        public ImageDataCacheKey Key
        {
            get { return key; }
            set { key = value; }
        }
    }
}
