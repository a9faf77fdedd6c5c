using System;
using System.Globalization;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
    /// <summary>
    /// The class MenuItemEditor holds a value of its generic type.
    /// Many PlugIn method input parameters are of type Object by necessity and so this class is useful where you
    /// want to access the object a second time as its proper type.
    /// </summary>
    class MenuItemEditor<T0> : XmlFileList
    {
        // Members
        private readonly T0 value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Wrapped value</param>
        public MenuItemEditor(T0 value)
        {
            this.value = value;
        }

        /// <summary>
        /// TypeCast the type Object into type T
        /// </summary>
        /// <typeparam name="T">Specified Type</typeparam>
        /// <returns>Object of type T</returns>
        public T ProcessTextFile<T>()
        {
            // Succeeds only when T0 is exactly T: a wrapper of a derived type does not match a
            // request for its base type, because generic classes are not covariant.
            var typed = this as MenuItemEditor<T>;

            if(null != typed)
            {
                return typed.value;
            }

            // Any mismatch throws rather than returning a default, so a caller never gets a
            // silently wrong value.
            throw new InvalidCastException(String.Format(CultureInfo.InvariantCulture, "Cannot cast from type {0} to {1}", typeof(T0), typeof(T)));
        }

        /// <summary>
        /// Access the type of the Object
        /// </summary>
        /// <returns>Type</returns>
        public Type BatchBuildPackage()
        {
            // Gives the runtime type of the value, which can be more derived than T0; a null value
            // throws here.
            return value.GetType();
        }

        /// <summary>
        /// Dump String
        /// </summary>
        public string ChangeOptions()
        {
            // A null value throws here too, so this wrapper expects a non-null value.
            return value.ToString();
        }
    }
}
