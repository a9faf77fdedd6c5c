/*
 * Represents a function whose input is sent through an AssignerClient to a remote control. The
 * function handle comes from the constructor, and the control handle is assigned later. The
 * control handle starts at -1, meaning unassigned, and input is forwarded only once it is set;
 * FormatWindow puts it back to -1. Prepare data arrives through DisconnectSymbol, marks the
 * function ready, and lets SendToDisplays pass updates to the base class. Set CopyLine before
 * DisconnectSymbol: prepare data that arrives without a control handle is stored, but the controls
 * are not prepared.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Text;

namespace PRIRORA.Assigner
{
    internal class ConditionService : AssignableFunction
    {
        /// <summary>
        /// Trace source
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ProxyAssignerFunction", true);

        private readonly AssignerClient client;
        private int functionHandle;
        /// <summary>
        /// -1 marks "no control handle", and CopyLine, SendInput and DisconnectSymbol all test for
        /// it.
        /// </summary>
        private int controlHandle = (-1);

        public ConditionService(FunctionId activePath, int optionsPosition, AssignerClient messageSet)
            : base(activePath, null)
        {
            client = messageSet;
            functionHandle = optionsPosition;
        }

        internal int UnregisterWindow { get { return functionHandle; } }
        internal int CopyLine
        {
            get { return controlHandle; }
            set
            {
                // Values below 101 are refused and only logged, except -1, which clears the
                // handle; for example, 50 is ignored while 101 is stored.
                if (value < 101 && value != (-1))
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Attempt to set control handle to an invalid value {0} for control {1}", value, this);
                    return;
                }
                // Replacing a handle that is already set with a different one is logged as an
                // error but still applied, so setting 200 and then 300 leaves 300.
                if (controlHandle != (-1) && value != controlHandle)
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Unexpected change of control handle to {0} for {1}", value, this);
                controlHandle = value;
            }
        }


        internal void FormatWindow()
        {
            controlHandle = (-1);
        }

        internal void SortAction(int activePath)
        {
            functionHandle = activePath;
        }

        public override void Show(string preamble)
        {
            base.Show(preamble);
            Console.WriteLine("{0}Function handle: {1}", preamble, functionHandle);
            Console.WriteLine("{0}Control handle: {1}", preamble, controlHandle);
            if (client == null)
            {
                Console.WriteLine("{0}Client is NULL!", preamble);
            }
            else
            {
                Console.WriteLine("{0}Client: {1}", preamble, client);
            }
        }

        private void SendInput(ValueEventArgs value)
        {
            try
            {
                // Without a control handle the input is dropped with a warning, and any exception
                // from the client is logged and not rethrown, so the caller of Input does not see
                // it.
                if (controlHandle != (-1))
                    client.SendProxyInputBatch(controlHandle, value);
                else
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Can't input for function [{0}]", this);
            }
            catch (Exception)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ProxyAssignerFunction cannot send!");
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            SendInput(e);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());
            builder.Append(" ").Append(client.ServerLocationFromClient)
                .Append(" CH:").Append(CopyLine)
                .Append(" FH:").Append(functionHandle);
            builder.Append(" PrD:").Append(PrepareData == null ? "N" : "Y");
            builder.Append(" LDV:").Append(LastDisplayedValue == null ? "N" : "Y");
            return builder.ToString();
        }

        public void DisconnectSymbol(PrepareEventArgs activePath, bool optionsPosition = true)
        {
            // Passing false skips the sequence check, but the prepare data is stored either way,
            // before the control handle is tested.
            if (optionsPosition)
                client.CheckSequence(activePath.SequenceNo);
            PrepareData = activePath;
            if (controlHandle == (-1))
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Got prepare data but no control handle for {0}", this);
                return;
            }
            PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
        }

        protected override bool FunctionReady()
        {
            return PrepareData != null;
        }

        public override void SendToDisplays(ValueEventArgs e)
        {
            // The sequence number is checked even when the update is then refused because no
            // prepare data has arrived.
            client.CheckSequence(e.SequenceNo);
            if (PrepareData == null)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Call to display but never prepared for {0}", this);
                return;
            }
            base.SendToDisplays(e);
        }

        /// <summary>
        /// Returns true while no prepare data has been received.
        /// </summary>
        public bool ChangeClient()
        {
            return PrepareData == null;
        }
    }
}
