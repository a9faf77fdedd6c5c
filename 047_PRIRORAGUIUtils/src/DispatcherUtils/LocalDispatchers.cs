using System;
using System.Threading;
using System.Windows.Threading;

namespace PRIRORA.GUIUtils.DispatcherUtils
{
    /// <summary>
    /// The dispatchers of the background threads on which hosted visuals (meters and other
    /// often-redrawn elements) are drawn, away from the UI thread. Each thread starts when its
    /// dispatcher is first asked for.
    /// </summary>
    public class LocalDispatchers
    {
        private static readonly LocalDispatchers s_instance = new LocalDispatchers();

        private readonly Lazy<Dispatcher> m_metersDispatcher = new Lazy<Dispatcher>(() => StartDispatcherThread("Meters"));
        private readonly Lazy<Dispatcher> m_alternativeDispatcher = new Lazy<Dispatcher>(() => StartDispatcherThread("Alternative"));

        public static LocalDispatchers Instance
        {
            get { return s_instance; }
        }

        public Dispatcher MetersDispatcher
        {
            get { return m_metersDispatcher.Value; }
        }

        public Dispatcher AlternativeDispatcher
        {
            get { return m_alternativeDispatcher.Value; }
        }

        private static Dispatcher StartDispatcherThread(string name)
        {
            Dispatcher dispatcher = null;

            using (var started = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                })
                {
                    Name = name + " dispatcher",
                    IsBackground = true
                };

                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                started.WaitOne();
            }

            return dispatcher;
        }
    }
}
