/*
 * Holds a process-wide initialising flag that starts true and raises an event when it is switched
 * off.
 */
using System;

namespace PRIRORA.UtilsLib
{
    public static class InitManager
    {
        private static bool processInitialising = true;

        public static bool ProcessInitialising
        {
            get { return processInitialising; }
            set
            {
                // Only a change of value does anything, so setting false twice raises
                // OnFinishedInitialising once, and setting true raises nothing.
                if (value != processInitialising)
                {
                    processInitialising = value;
                    if (!processInitialising) OnFinishedInitialising?.Invoke(null, new EventArgs());
                }
            }
        }

        public static event EventHandler<EventArgs> OnFinishedInitialising;
    }
}
