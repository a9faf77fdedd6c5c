/*
 * Holds the last state received for a remote component and sends state change requests outward
 * through an attached node. Incoming states are stored, then handed to the subclass's UpdateState.
 * Outgoing requests are first offered to the internal Scheduler, whose ScheduledTimeReached event
 * later publishes them. They are sent directly only when the scheduler declines. Nothing is sent
 * until AttachNode supplies a node.
 */
using System;

namespace PRIRORA.WelveZo
{
    public abstract class RemoteComponent : IDisposable
    {
        public readonly ComponentId Id;
        private ISetsComponentStates stateSetter;
        private readonly Scheduler scheduler;
        private object state;

        protected abstract bool UpdateState(object state);

        protected RemoteComponent(ComponentId id)
        {
            Id = id;
            scheduler = new Scheduler();
            scheduler.ScheduledTimeReached += Scheduler_ScheduledTimeReached;
        }

        public uint SchedulingPeriodMilliseconds
        {
            get { return scheduler.PeriodMilliseconds; }
            protected set { scheduler.PeriodMilliseconds = value; }
        }

        public object LastReceivedState
        {
            get { return state; }
            private set { state = value; }
        }

        public bool GetLastReceivedState<T>(out T result)
        {
            var state = LastReceivedState;
            // The is test fails for null, so a null state gives default(T) and false even when T
            // is a reference type.
            if (state is T)
            {
                result = (T)state;
                return true;
            }

            result = default(T);
            return false;
        }

        internal void AttachNode(ISetsComponentStates node)
        {
            stateSetter = node;
        }

        internal void ReceiveStateRemote(object state)
        {
            LastReceivedState = state;
            // The state is stored before UpdateState runs, so subclasses can read it through
            // LastReceivedState; the bool result is discarded.
            UpdateState(state);
        }

        public bool RequestSetState(object state)
        {
            // Requests are refused until at least one state has arrived from the remote side.
            if (LastReceivedState == null) return false;

            // When Schedule returns true, the state waits for the timer and success is reported
            // without sending now.
            var scheduled = scheduler.Schedule(state);
            if (scheduled) return true;

            var node = this.stateSetter;
            return node != null && stateSetter.SetComponentState(this, state);
        }

        internal void PublishState(object state)
        {
            var node = stateSetter;
            if (node != null)
            {
                stateSetter.SetComponentState(this, state);
            }
        }

        private void Scheduler_ScheduledTimeReached(object sender, SchedulingEventArgs args)
        {
            PublishState(args.State);
        }

        ~RemoteComponent()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // With the node reference cleared, later PublishState calls send nothing.
                stateSetter = null;
                scheduler.Dispose();
            }
        }
    }
}
