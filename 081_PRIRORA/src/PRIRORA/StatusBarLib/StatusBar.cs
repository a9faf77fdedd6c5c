/*
 * Keeps one shared history of status messages and passes each one to a single assigner function so
 * that listeners can show it. SendMessage and SendErrorMessage go through the singleton Instance
 * to QueueAndSendMessage. That method traces the message, adds it to a bounded queue under
 * queueLock and then sends it. A true boolean input on the assigner function replays the whole
 * queue. Initialise must run first to create that function and register the StatusBar console
 * commands; until then, messages are still queued but are not delivered.
 */
using PRIRORA.AssignerLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.StatusBarLib
{
    public class StatusBar : UtilsLib.Singleton<StatusBar>
    {
        #region Member variables and Constructors

        private static readonly Severity.SeverityTraceSource log = new Severity.SeverityTraceSource("StatusBar", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Stays null until Initialise runs, and SendToAssigner tests it before every delivery.
        /// </summary>
        private StatusBarAssignerFunction assignerFunction;           // Our assigner function

        public StatusBar()
        {
        }

        #endregion Member variables and Constructors

        #region Assigner and Commands Functions

        /// <summary>
        /// Assigner function that carries outgoing status messages, and whose input acts as a
        /// request to replay the queue.
        /// </summary>
        private class StatusBarAssignerFunction : AssignerFunction
        {
            #region Member variables and Constructors

            private readonly StatusBar statusBar;

            /// <summary>
            /// Forwards name, regularity, regular and index to the base; every display, validity,
            /// unit and colour setting is left unknown or not set.
            /// </summary>
            public StatusBarAssignerFunction(StatusBar owner, string name, NetworkTypes.AssignerRegularity regularity, int regular, int index) :
                base(name, regularity, regular, index, NetworkTypes.DisplayAs.DisplayAsUnknown, null,
                    NetworkTypes.InputValidity.InputValidUnknown, NetworkTypes.OutputValidity.OutputValidUnknown,
                    NetworkTypes.DisplayUnits.DisplayUnitsUnknown, NetworkTypes.LedColourType.NotSet,
                    true)
            {
                statusBar = owner;
            }

            #endregion Member variables and Constructors

            #region Mandatory Methods
            protected override void Input(NetworkTypes.ValueEventArgs e)
            {
                // Only a boolean true starts a replay, so false values and other value types are
                // ignored.
                if (e is NetworkTypes.BoolValueEventArgs bval)
                {
                    if (bval.BoolValue)
                    {
                        statusBar.ResendQueuedMessages();
                    }
                }
            }
            #endregion Mandatory Methods
        }

        #endregion Assigner and Commands Functions

        #region Action

        /// <summary>
        /// Creates the function with index 0 and then registers the console commands; messages sent
        /// before this are only queued.
        /// </summary>
        public void Initialise(string name, NetworkTypes.AssignerRegularity regularity, int regular)
        {
            log.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Creating StatusBarAssignerFunction with name \"" + name + "\"");
            assignerFunction = new StatusBarAssignerFunction(this, name, regularity, regular, 0);
            BuildCommandTree();
        }

        /// <summary>
        /// Static so callers need no instance reference; going through Instance means every caller
        /// shares one queue.
        /// </summary>
        public static void SendMessage(NetworkTypes.MsgEventArgs msg)
        {
            Instance.QueueAndSendMessage(msg);
        }

        public static void SendErrorMessage(NetworkTypes.ErrorMsgEventArgs emsg)
        {
            Instance.QueueAndSendMessage(emsg);
        }


        /// <summary>
        /// Logs at Error level instead of throwing when uninitialised, so the caller's message is
        /// still in the queue for a later replay.
        /// </summary>
        private void SendToAssigner(NetworkTypes.MsgEventArgs log)
        {
            if (assignerFunction != null)
            {
                assignerFunction.AllSendMessage(log);
                StatusBar.log.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "StatusBar sending message {0}", log.Message);
            }
            else
            {
                StatusBar.log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StatusBar has not been initialised. You must initialise the StatusBar before sending messages. Message is: '" + log.Message + "'");
            }
        }

        private void QueueAndSendMessage(NetworkTypes.MsgEventArgs log)
        {
            // Acknowledgements are exempt from the blank-text assertion; every other message kind
            // must have visible text.
            if (!(log is NetworkTypes.AcknowledgeMsgEventArgs))
            {
                //The check keeps a gate open for some clients which probably shouldn't be sending empty status messages
                UtilsLib.PriroraAssert.Assert(!string.IsNullOrEmpty(log.Message) && !string.IsNullOrWhiteSpace(log.Message), "Blank message supplied to StatusBar");
            }

            // Outside development mode, DebugMsgEventArgs and DebugErrorMsgEventArgs are left out
            // of the trace, but they are still queued and sent below.
            if (UtilsLib.ProcessUtil.IsInDevelopmentMode || !(log is NetworkTypes.DebugMsgEventArgs) && !(log is NetworkTypes.DebugErrorMsgEventArgs))
            {
                System.Diagnostics.TraceEventType e;
                // The tests run in order and the first match sets the trace severity, so an error
                // outranks a warning; anything unmatched is traced as Information.
                if (log is NetworkTypes.ErrorMsgEventArgs)
                {
                    e = System.Diagnostics.TraceEventType.Error;
                }
                else if (log is NetworkTypes.WarningMsgEventArgs)
                {
                    e = System.Diagnostics.TraceEventType.Warning;
                }
                else if (log is NetworkTypes.DebugMsgEventArgs)
                {
                    e = System.Diagnostics.TraceEventType.Verbose;
                }
                else
                {
                    e = System.Diagnostics.TraceEventType.Information;
                }
                StatusBar.log.TraceEvent(e, 0,
                    "StatusBar got message {0}", log.Message);
            }
            lock (queueLock)
            {
                msgQueue.Enqueue(log);

                // Drops the oldest messages first. With 100 queued, adding a 101st makes Count
                // 101, so one Dequeue brings it back to 100.
                while (msgQueue.Count > MessageQueueMaxLength)
                {
                    NetworkTypes.MsgEventArgs discarded = msgQueue.Dequeue();
                    StatusBar.log.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                        "{0} exceeded, discarding message: {1}", nameof(MessageQueueMaxLength), discarded.Message);
                }
            }

            // Runs outside the lock, so a slow send does not block other threads that are queueing
            // messages.
            SendToAssigner(log);
        }

        private void ResendQueuedMessages()
        {
            log.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                "StatusBar sending all queued messages");
            // The lock is held through every send, because a concurrent Enqueue would change the
            // queue during the foreach and cause an exception.
            lock (queueLock)
            {
                foreach (var msg in msgQueue)
                {
                    SendToAssigner(msg);
                }
            }
        }
        #endregion Action

        #region Command Tree

        /// <summary>
        /// Registers the "StatusBar" level, which holds four commands: Error, Spam, Resend and
        /// ShowQueue.
        /// </summary>
        private void BuildCommandTree()         // Build up command interpreter file system
        {
            // Build command interpreter file system
            CmdInterp.CmdLevel level = UtilsLib.Singleton<CmdInterp.Interp>.Instance.FindOrAddLevel("StatusBar", "Status Bar commands");
            level.AddCmd(
                new CmdInterp.Cmd("Error", "<message> [time] Send an error message to the Status Bar",
                    ErrorCmd,
                    new CmdInterp.MandatoryArgument("mess", "An error message"),
                    new CmdInterp.OptionalArgument("time", "Time to display message for: Persistent, Short, Standard, Long")));
            level.AddCmd(new CmdInterp.Cmd("Spam", "Generate some spam status messages", SpamCmd));
            level.AddCmd(new CmdInterp.Cmd("Resend", "Resends all the messages in the message queue", ResendCmd));
            level.AddCmd(new CmdInterp.Cmd("ShowQueue", "Display the queued messages", ShowQueueCmd));
        }

        private void ResendCmd()
        {
            Console.WriteLine("Resending message queue:");
            ResendQueuedMessages();
        }

        private void ShowQueueCmd()
        {
            Console.WriteLine("Displaying message queue:");
            lock (queueLock)
            {
                foreach (var msg in msgQueue)
                {
                    Console.WriteLine("Message at " + msg.Timestamp.ToLongTimeString() + " is '" + msg.Message + "'");
                }
            }
                
        }

        /// <summary>
        /// Sends exactly MessageQueueMaxLength messages, so afterwards the queue holds only these
        /// spam messages and all earlier ones are gone.
        /// </summary>
        private void SpamCmd()
        {
            for (int i = 0; i < MessageQueueMaxLength; i++)
            {
                SendMessage(new NetworkTypes.StatusMsgEventArgs(String.Format("Spam message number {0}", i), NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Long));
            }
        }

        private void ErrorCmd(CmdInterp.UserArgumentValues @values)
        {
            values.GetValueForArgument("mess", out string msg);
            // When the optional time argument is missing, the duration falls back to Long.
            if (values.ArgumentIsPresent("time"))
            {
                values.GetEnumValueForArgument("time", out NetworkTypes.MsgAssignerArgs.StatusMessageDuration time);
                SendMessage(new NetworkTypes.ErrorMsgEventArgs(msg, time));
            }
            else
            {
                SendMessage(new NetworkTypes.ErrorMsgEventArgs(msg, NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Long));
            }
        }
        #endregion Command Tree


        // Maximum length of message queue
        private const int MessageQueueMaxLength = 100;

        /// <summary>
        /// Guards every read and write of msgQueue, because messages can arrive from any thread.
        /// </summary>
        private readonly object queueLock = new object();

        /// <summary>
        /// Its initial capacity is set to the cap, and the trimming loop keeps Count at or below
        /// it.
        /// </summary>
        private readonly Queue<NetworkTypes.MsgEventArgs> msgQueue = new Queue<NetworkTypes.MsgEventArgs>(MessageQueueMaxLength);
    }
}
