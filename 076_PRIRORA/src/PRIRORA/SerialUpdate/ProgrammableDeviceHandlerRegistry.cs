using System.Collections.Generic;

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// Singleton registry of instances of all <see cref="ProgrammableDeviceHandler"/>s.
    /// </summary>
    public sealed class ProgrammableDeviceHandlerRegistry
    {
        static readonly System.Lazy<ProgrammableDeviceHandlerRegistry> instance = new System.Lazy<ProgrammableDeviceHandlerRegistry>(Create);
        static ProgrammableDeviceHandlerRegistry Create() { return new ProgrammableDeviceHandlerRegistry(); }
        public static ProgrammableDeviceHandlerRegistry Instance { get { return instance.Value; } }

        readonly List<ProgrammableDeviceHandler> handlers = new List<ProgrammableDeviceHandler>();
        private ProgrammableDeviceHandlerRegistry() { }
        /// <summary>
        /// Adds an instance of an object derived from <see cref="ProgrammableDeviceHandler"/> to a singleton handler.
        /// </summary>
        public void Register(ProgrammableDeviceHandler programmableDeviceHandler)
        {
            lock (handlers)
            {
                handlers.Add(programmableDeviceHandler);
            }
        }

        /// <summary>
        /// Returns an array of all <see cref="ProgrammableDeviceHandler"/>s registered.
        /// </summary>
        public ProgrammableDeviceHandler[] All
        {
            get
            {
                lock (handlers)
                {
                    // Returns a copy so callers can iterate without holding the lock while others
                    // register.
                    return handlers.ToArray();
                }
            }
        }
    }
}
