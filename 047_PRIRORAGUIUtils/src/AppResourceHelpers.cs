/*
 * Turns pairs of caller keys and resource keys into dictionaries of WPF application resources, and
 * freezes Freezable resources. GetAppResourceFinder builds the lookup delegate that both
 * ToAppResourceLookup overloads apply to each pair's value, while the pair's key becomes the
 * dictionary key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIRORA.DisplayUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils
{
    public static class AppResourceHelpers
    {
        public delegate TResource AppResourceFinder<in TResourceKey, out TResource>(TResourceKey key);

        public static AppResourceFinder<TResourceKey, TResource> GetAppResourceFinder<TResourceKey, TResource>(TResource fallbackValue) where TResource : class
        {
            // The application is read once, when the finder is built. When an application exists
            // the fallback is never used, and a key that is not found, or whose resource is not a
            // TResource, yields null.
            var app = Application.Current;
            if (app == null)
            {
                return (resourceKey) => fallbackValue;
            }

            return (resourceKey) =>
            {
                return app.TryFindResource(resourceKey) as TResource;
            };
        }
        
        public static Dictionary<TOutKey, TResource> ToAppResourceLookup<TOutKey, TResource, TResourceKey>(
            this IEnumerable<KeyValuePair<TOutKey, TResourceKey>> resourceKeys, AppResourceFinder<TResourceKey, TResource> appResourceFinder)
            where TResource : class
        {
            // ToDictionary throws ArgumentException if two pairs share the same output key.
            return resourceKeys.ToDictionary(x => x.Key, x => appResourceFinder(x.Value));
        }
        
        public static Dictionary<TOutKey, TResource> ToAppResourceLookup<TOutKey, TResource, TResourceKey>(
            this IEnumerable<KeyValuePair<TOutKey, TResourceKey>> resourceKeys, TResource fallbackValue)
            where TResource : class
        {
            var finder = GetAppResourceFinder<TResourceKey, TResource>(fallbackValue);
            return resourceKeys.ToDictionary(x => x.Key, x => finder(x.Value));
        }

        public static void FreezeResources(this IEnumerable<Freezable> freezables)
        {
            // Entries removed by WhereNotNull and any whose CanFreeze is false are skipped,
            // because Freeze on an object that cannot be frozen throws.
            foreach (var freezable in freezables.WhereNotNull().Where(x => x.CanFreeze))
            {
                freezable.Freeze();
            }
        }
    }
}
