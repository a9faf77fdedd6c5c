using System;
using System.Reflection;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// Sets which one of the three storage profiles this function's mementos will be restored from.
    /// If this is present on a class, it'll be used by GenericFunction, NoGenericStorage, BeforeLoadGenericStorage:
    /// basically, when they're providing information to the SS core.
    ///
    /// This attribute should only ever be in one of "GenericLoad", "LoadOnly", or "Production": all the others
    /// should inherit directly from one of those three.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class StorageAttribute : Attribute {
        public const string None = "None", Console = "Console", Snapshot = "Snapshot";

        public StorageAttribute(string storage) {
            Storage = storage;
        }

        /// <summary>
        /// The name of the storage profile
        /// </summary>
        public string Storage { get; }

        /// <summary>
        /// Looks to the itemToCheckForAttribution for the <see cref="StorageAttribute"/> to obtain the default storage string
        /// </summary>
        public static string Check(object itemToCheckForAttribution, string defaultStorage) {
			// The search is inherited, so a derived class picks up its base's attribute.
			// AllowMultiple is false, so the result holds at most one entry.
			object[]? attributes = itemToCheckForAttribution.GetType().GetCustomAttributes(typeof(StorageAttribute), true);

            // With no attribute, the caller's default is used. For example, a class deriving from
            // one marked "LoadOnly" yields "LoadOnly".
            return (attributes.Length == 1) ? ((StorageAttribute)attributes[0]).Storage : defaultStorage;
        }
    }
}
