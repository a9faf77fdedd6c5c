/*
 * Forwards the combined status stream to a listener. Init assigns an automatic control to the
 * "StatusBarListener" function as a follower at any location. It then assigns a forwarding control
 * passively to the local "Combined Status" function. Each message shown on that function is
 * wrapped in a MsgValueEventArgs and sent through the first control. Init builds the target
 * control first because the forwarding control needs it in its constructor.
 */
using PRIRORA.AssignerLib;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.StatusBarLib
{
    public class StatusBarMessageReporter : Singleton<StatusBarMessageReporter>
    {
        #region Constructor
        public StatusBarMessageReporter()
        {
        }

        private class MessageForwardingControl : AssignerControl
        {
            private readonly AssignerControl targetControl;
            #region Constructors

            public MessageForwardingControl(string name, AssignerControl target) : base(name, NetworkTypes.AssignerRegularity.Automatic, 0, 0)
            {
                targetControl = target;
            }

            #endregion Constructors

            #region Methods
            public override void DisplayMessage(NetworkTypes.MsgEventArgs m)
            {
                // Null messages are dropped rather than wrapped.
                if (m != null)
                {
                    targetControl.Send(new NetworkTypes.MsgValueEventArgs(m));
                }
            }

            public override void Display(NetworkTypes.ValueEventArgs e)
            {
            }

            public override void Prepare(NetworkTypes.PrepareEventArgs e)
            {
            }
            #endregion Methods
        }

        public void Init()
        {
            // The target control is created and assigned here, before the forwarding control below
            // is built around it.
            AutoEventAssignerControl autoEventFunction = new AutoEventAssignerControl("StatusBarReporterControl", NetworkTypes.AssignerRegularity.Automatic, 0, 0);
            Assigner.TheAssigner.AssignByName(autoEventFunction, "StatusBarListener", NetworkTypes.AssignerRegularity.Follower, 0, 0, NetworkTypes.AssignerFunctionLocation.Any);

            MessageForwardingControl combinedStream = new MessageForwardingControl("StatusBarListenerControl", autoEventFunction);
            Assigner.TheAssigner.AssignByName(combinedStream, "Combined Status", NetworkTypes.AssignerRegularity.Passive, 0, 0, NetworkTypes.AssignerFunctionLocation.Local);

        }
        #endregion Constructor                
    }
}
