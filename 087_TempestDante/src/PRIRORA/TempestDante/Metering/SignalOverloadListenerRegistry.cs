/*
 * Keeps, for each meter slot number, the handlers that want to hear about signal overloads on that
 * slot. Registering or deregistering never edits a stored array: it puts a new array in the slot's
 * entry while holding a write lock. So an array returned by GetHandlers never changes afterwards,
 * and callers can iterate it without holding the lock. GetHandlers takes only a read lock, so many
 * lookups can run at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.TempestDante.Metering
{
    /// <summary>
    /// Singleton that manages registration of IHandlesSignalOverload handlers.
    /// </summary>
    /// <seealso cref="IHandlesSignalOverload"/>
    public sealed class SignalOverloadListenerRegistry
    {
        private static readonly Lazy<SignalOverloadListenerRegistry> instance = new Lazy<SignalOverloadListenerRegistry>(() => new SignalOverloadListenerRegistry());

        public static SignalOverloadListenerRegistry Instance
        {
            get
            {
                return instance.Value;
            }
        }

        public void RegisterHandler(IHandlesSignalOverload handler)
        {
            // Negative slot numbers throw, while zero is accepted. Registering the same handler
            // twice stores it twice.
            var meterSlot = handler.MeterSlotNumber;
            if (meterSlot < 0)
            {
                throw new ArgumentException();
            }

            handlersLock.EnterWriteLock();
            try
            {
                IHandlesSignalOverload[] signalOverloadHandlers;
                if (handlersBySlot.TryGetValue(meterSlot, out signalOverloadHandlers))
                {
                    // Concat builds a new array instead of changing the stored one.
                    handlersBySlot[meterSlot] = signalOverloadHandlers.Concat(new[] { handler }).ToArray();
                }
                else
                {
                    handlersBySlot[meterSlot] = new[] { handler };
                }
            }
            finally
            {
                handlersLock.ExitWriteLock();
            }
        }

        public void DeregisterHandler(IHandlesSignalOverload handler)
        {
            // The slot is chosen from the handler's current MeterSlotNumber, so that value must
            // match the one used at registration.
            var meterSlot = handler.MeterSlotNumber;
            if (meterSlot < 0)
            {
                throw new ArgumentException();
            }

            handlersLock.EnterWriteLock();
            try
            {
                IHandlesSignalOverload[] signalOverloadHandlers;
                // If the slot has no entry, nothing happens.
                if (!handlersBySlot.TryGetValue(meterSlot, out signalOverloadHandlers))
                {
                    return;
                }

                // When only one handler is left and it is the one passed in, the slot entry is
                // removed.
                if (signalOverloadHandlers.Length == 1 && Equals(signalOverloadHandlers[0], handler))
                {
                    handlersBySlot.Remove(meterSlot);
                }
                else
                {
                    // List.Remove drops only the first equal handler. If the handler is not
                    // present, the array is rebuilt unchanged.
                    var handlers = signalOverloadHandlers.ToList();
                    handlers.Remove(handler);
                    handlersBySlot[meterSlot] = handlers.ToArray();
                }
            }
            finally
            {
                handlersLock.ExitWriteLock();
            }
        }

        public IHandlesSignalOverload[] GetHandlers(int slotNumber)
        {
            handlersLock.EnterReadLock();
            try
            {
                IHandlesSignalOverload[] handlers;
                // Returns null, not an empty array, when the slot has no handlers.
                return handlersBySlot.TryGetValue(slotNumber, out handlers) ? handlers : null;
            }
            finally
            {
                handlersLock.ExitReadLock();
            }
        }

        private SignalOverloadListenerRegistry()
        {
        }

        private readonly ReaderWriterLockSlim handlersLock = new ReaderWriterLockSlim();

        private readonly Dictionary<int, IHandlesSignalOverload[]> handlersBySlot = new Dictionary<int, IHandlesSignalOverload[]>();
    }
}
