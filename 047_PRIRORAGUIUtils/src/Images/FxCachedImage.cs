/*
 * Extends the cached image with an effect image type, so one object carries both the cache key and
 * that type.
 */
using BitmapImageCache;

namespace PRIRORA.GUIUtils.Images
{
    public class FxCachedImage : CachedImage
    {
        private FxImageType fxImageType;

        /// <summary>
        /// The base constructor stores the key before the effect type is assigned here.
        /// </summary>
        public FxCachedImage(ImageDataCacheKey key, FxImageType fxImageType) 
            : base(key)
        {
            FxImageType = fxImageType;
        }

        public FxImageType FxImageType
        {
            get { return fxImageType; }
            set { fxImageType = value; }
        }
    }
}
