using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Holds services by type.
    /// </summary>
    public sealed class Container
    {
        private readonly List<object> services = new List<object>();

        public void Register<T>(T service)
        {
            lock (services)
            {
                services.Add(service);
            }
        }

        /// <summary>
        /// The service last registered that is a T, or default when there is none.
        /// </summary>
        public T Get<T>()
        {
            lock (services)
            {
                return services.OfType<T>().LastOrDefault();
            }
        }
    }
}
