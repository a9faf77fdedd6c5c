namespace PRIRORA.TalbeVik
{
    using System;

    // Defines an object managed by an assigner (such as Unassigner, ControlResponses etc)
    public abstract class ActionBase
    {
        #region Variables

        // Control identifier
        private readonly int uid;

        // Response is enabled
        private bool armed;

        // Response should happen only once
        private bool oneShot;

        // Response has fired once
        private bool hasFired;
        #endregion

        #region Construction

        // Defines Control that is managed by an assigner
        internal ActionBase(int uid, bool armed, bool oneShot)
        {
            // The setters run here rather than the fields being assigned, so the fired flag starts
            // false whatever the arguments.
            this.uid = uid;
            Armed = armed;
            OneShot = oneShot;
        }

        #endregion

        #region Properties

        public int Uid => uid;

        public bool Armed
        {
            get => armed;
            set
            {
                if (armed != value)
                {
                    armed = value;
                    if (armed)
                    {
                        // Re-arming clears the fired flag so a one-shot response can fire again;
                        // disarming leaves it as it was.
                        hasFired = false;
                    }
                }
            }
        }

        public bool OneShot
        {
            get => oneShot;
            set
            {
                if (oneShot != value)
                {
                    oneShot = value;
                    // Switching between one-shot and repeating in either direction clears the
                    // fired flag.
                    hasFired = false;
                }
            }
        }

        public bool HasFired
        {
            get => hasFired;
            protected set => hasFired = value;
        }

        public abstract IComparable SortOn { get; }

        #endregion
    }
}
