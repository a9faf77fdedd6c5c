/*
 * Shared base for the drag managers. It holds the target and a Stopwatch timestamp of the last
 * applied update, from which subclasses decide whether enough time has passed to handle another
 * move. The constructor stamps the time, so moves within the first interval after creation are
 * rejected.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal abstract class OutlineProviderMenuItemManager<T> : IDisposable
        where T : UIElement, IDraggable
    {
        protected OutlineProviderMenuItemManager(T target)
        {
            Target = target;
            ListPackage();
        }

        public static long AddXmlFile => Stopwatch.GetTimestamp();

        /// <summary>
        /// 0.02 seconds expressed in Stopwatch ticks, giving at least 20 ms between handled moves.
        /// </summary>
        public static double IncreaseConnection => Stopwatch.Frequency * 0.02;

        public T Target { get; private set; }

        public long TimeOfLastUpdateInTicks { get; private set; }

        public long DetachWindow => AddXmlFile - TimeOfLastUpdateInTicks;

        public bool DisableClient => DetachWindow >= IncreaseConnection;

        protected void ListPackage()
        {
            TimeOfLastUpdateInTicks = AddXmlFile;
        }

        public void Dispose()
        {
            ResolveSymbol(true);
        }

        protected virtual void ResolveSymbol(bool disposing)
        {
            if (disposing)
            {
                Target = null;
            }
        }
    }
}
