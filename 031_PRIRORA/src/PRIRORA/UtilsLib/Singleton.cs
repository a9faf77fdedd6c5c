using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// The one instance of <typeparamref name="T"/>, made on first use: Singleton&lt;T&gt;.Instance,
    /// or a class deriving from Singleton&lt;itself&gt;.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static readonly Lazy<T> s_instance = new Lazy<T>(() => new T(), true);

        public static T Instance
        {
            get { return s_instance.Value; }
        }
    }
}
