/*
 * Routes state updates through a StateApplier, which calls ApplyStateOnDispatcherThread with the
 * state's type, id and object; subclasses override that method. Dispatcher is redirected to the
 * StateApplier's target dispatcher, so the base class's UpdateUI runs there as well.
 */
using System;
using DispatcherEx = UIFramework.StateApplier;

namespace PRIRORA.UIFramework
{
    public class StateApplierViewModel : ViewModel
    {
        private readonly DispatcherEx stateDispatcher;
        private bool disposed = false;

        protected StateApplierViewModel()
        {
            stateDispatcher = new DispatcherEx(ApplyStateOnDispatcherThread, 2);
        }

        protected override System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return stateDispatcher.TargetDispatcher; }
        }

        /// <summary>
        /// Queues state for ApplyStateOnDispatcherThread. The bool result is whatever ApplyState
        /// returns.
        /// </summary>
        protected bool InvalidateState<TState>(TState invalidatingState, int id, bool applyAtLowPriority = false,
            bool forceOntoDispatcherWorkQueue = false) where TState : class
        {
            return stateDispatcher.ApplyState(invalidatingState, id, applyAtLowPriority, forceOntoDispatcherWorkQueue);
        }

        protected virtual void ApplyStateOnDispatcherThread(Type stateType, int id, object state)
        {
        }

        /// <summary>
        /// The disposed flag turns repeat calls into no-ops. The StateApplier is disposed only on
        /// the explicit path, before the base class disposes the children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    stateDispatcher.Dispose();
                }

                base.Dispose(disposing);
                disposed = true;
            }
        }
    }
}
