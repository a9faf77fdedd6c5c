/*
 * Routes user messages sent to a control to display sinks chosen by message type. A message whose
 * exact runtime type has a registered display goes there; anything else goes to the per-control
 * default, which starts as the static default captured when the control was constructed.
 * Construction and PrepareForDestroy also hand the control to the shared Assigner.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    public abstract class AssignerControl : AssignableControl
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("AssignerControl", SourceLevels.Warning);

        private IUserMessageDisplay defaultDisplay;
        private Dictionary<Type, IUserMessageDisplay> specificDisplays;
        private static IUserMessageDisplay defaultDefaultMessageDisplay;

        protected AssignerControl(string name, AssignerRegularity regularity, int regular, int index = 0)
            : this(new ControlId(name, regularity, regular, index))
        {
        }

        protected AssignerControl(ControlId controlId)
            : base(controlId)
        {
            Assigner.TheAssigner.SplitSymbol(this);
            // Copied once here, so setting the static default later does not affect controls
            // already built.
            defaultDisplay = defaultDefaultMessageDisplay;
        }

        public void PrepareForDestroy()
        {
            ConnectPath();
            Assigner.TheAssigner.RebuildDomain(this);
        }

        public override void DisplayMessage(MsgEventArgs m)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "I want to display message \"{0}\"", m.Message);
            IUserMessageDisplay display;
            // Lookup uses the exact runtime type, so a subclass of a registered message type falls
            // through to the default.
            if (specificDisplays != null && specificDisplays.TryGetValue(m.GetType(), out display))
            {
                display.DisplayUserMessage(m);
            }
            else
            {
                // With no default display the message is dropped.
                defaultDisplay?.DisplayUserMessage(m);
            }
        }

        public override void AllDisplayMessage(MsgEventArgs m)
        {
            // Forwards unchanged, so this goes through the same type-based routing as
            // DisplayMessage.
            DisplayMessage(m);
        }

        public void SetDefaultMessageDisplay(IUserMessageDisplay display)
        {
            defaultDisplay = display;
        }

        /// <summary>
        /// Only affects controls constructed after this call.
        /// </summary>
        public static void SetDefaultDefaultMessageDisplay(IUserMessageDisplay display)
        {
            defaultDefaultMessageDisplay = display;
        }

        public void AddSpecificMessageDisplay(Type messageType, IUserMessageDisplay disp)
        {
            if (specificDisplays == null)
            {
                specificDisplays = new Dictionary<Type, IUserMessageDisplay>();
            }
            // Dictionary.Add throws ArgumentException if a display is already registered for this
            // type.
            specificDisplays.Add(messageType, disp);
        }

        /// <summary>
        /// Dumps info about the object to the console (debug info).
        /// </summary>
        public override void Show(string preamble)
        {
            base.Show(preamble);

            Console.WriteLine("{0}Default message display: {1}", preamble, defaultDisplay);

            if (specificDisplays == null)
            {
                Console.WriteLine("{0}No specific message displays.", preamble);
            }
            else
            {
                Console.WriteLine("{0}Specific message displays:", preamble);
                foreach (KeyValuePair<Type, IUserMessageDisplay> entry in specificDisplays)
                {
                    Console.WriteLine("{0}  {1}: {2}", preamble, entry.Key, entry.Value);
                }
            }
        }
    }
}
