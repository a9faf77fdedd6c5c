/*
 * Adds Read and Write extension methods that enter a ReaderWriterLockSlim and return an
 * IDisposable that exits it, so a using block pairs the enter and the exit. The lock is entered in
 * the helper's constructor and left on the first Dispose.
 */
using System;
using System.Threading;


namespace PRIRORA.UtilsLib
{
    public static class ReaderWriterLockSlimExternsions
    {
        public static IDisposable Read(this ReaderWriterLockSlim obj)
        {
            return new ReadLocker(obj);
        }

        public static IDisposable Read(this ReaderWriterLockSlim obj, string name)
        {
            return new ReadLocker(obj);
        }

        public static IDisposable Write(this ReaderWriterLockSlim obj)
        {
            return new WriteLocker(obj);
        }

        public static IDisposable Write(this ReaderWriterLockSlim obj, string name)
        {
            return new WriteLocker(obj);
        }

        private sealed class ReadLocker : IDisposable
        {
            private ReaderWriterLockSlim o;

            public ReadLocker(ReaderWriterLockSlim o)
            {
                this.o = o;
                // If entering throws, no locker is returned, so nothing will try to exit a lock
                // that was never taken.
                o.EnterReadLock();
            }

            public void Dispose()
            {
                // Clearing the reference makes Dispose idempotent: a second call does not exit the
                // lock again.
                if (o != null)
                {
                    o.ExitReadLock();
                    o = null;
                }
            }
        }

        private sealed class WriteLocker : IDisposable
        {
            private ReaderWriterLockSlim o;

            public WriteLocker(ReaderWriterLockSlim o)
            {
                this.o = o;
                o.EnterWriteLock();
            }

            public void Dispose()
            {
                if (o != null)
                {
                    o.ExitWriteLock();
                    o = null;
                }
            }
        }
    }
}
