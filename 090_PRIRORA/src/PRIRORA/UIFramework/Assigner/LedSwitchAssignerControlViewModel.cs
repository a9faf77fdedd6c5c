/*
 * Links a UI switch with an LED to an assigner control in both directions. Commands queue switch
 * actions on one static action queue that every instance shares. Each queued action sends Press,
 * On, Off, Release or PrePress events through EventAssignerControl. The switchHeld flag records a
 * press that has no matching release yet, so a process disconnect change can send the missing
 * Release. Going the other way, displayed LED values set the colour and status. Flashing statuses
 * subscribe to the shared flash thread, whose ticks toggle BoolLedState, and invalid output turns
 * the LED and display state off.
 */
using AttachedCommandBehavior;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Ext;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;

namespace PRIRORA.UIFramework.Assigner
{
    public class LedSwitchAssignerControlViewModel : AssignerControlViewModel, IHasBoolLedStateAndMainColour, IBuildsAssignerControl, INotifyPropertyChanged
    {
        #region Fields
        private const string ActionQueueName = "LedSwitchAssignerControlViewModel.Actions";

        /// <summary>
        /// Static, so queued actions from all instances of this control go through this one queue.
        /// Its trace source takes false as its third argument when running in design mode.
        /// </summary>
        private static readonly PcActionQueue s_actionQueue = new PcActionQueue(ActionQueueName, new SeverityTraceSource(ActionQueueName, SourceLevels.Information, !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode), ThreadPriority.Normal);

        private bool boolLedState;
        private LedStatus currentLedStatus;
        private bool boolDisplayState;
        /// <summary>
        /// Set by DoPressOnly and DoPrePress, and cleared by every action that sends a Release.
        /// DoPress holds it true only around its own press/release pair.
        /// </summary>
        private bool switchHeld;

        #endregion

        public LedSwitchAssignerControlViewModel()
        {
            CreateCommands();
        }

        #region ICommand Handlers

        public ICommand ActualOnCommand { get; private set; }
        public ICommand ActualOffCommand { get; private set; }
        public ICommand ActualPrePressCommand { get; private set; }
        public ICommand ActualPressCommand { get; private set; }
        public ICommand ActualPressOnlyCommand { get; private set; }
        public ICommand ActualReleaseCommand { get; private set; }

        #endregion

        protected override void HandleAssignerControlBuilt()
        {
            // The disconnect handler is attached here, once EventAssignerControl exists, rather
            // than in the constructor.
            EventAssignerControl.ProcessDisconnectChanged += OnProcessDisconnectChanged;
            base.HandleAssignerControlBuilt();
        }

        #region Properties

        public bool BoolLedState
        {
            get
            {
                return boolLedState;
            }

            set
            {
                // The equality guard makes BoolLedStateChanged and PropertyChanged fire only on a
                // real change, so flash ticks that repeat the same value raise nothing.
                if (value == boolLedState) return;
                boolLedState = value;
                OnBoolLedStateChanged();
                OnPropertyChanged(nameof(BoolLedState));
            }
        }

        public bool BoolDisplayState
        {
            get
            {
                return boolDisplayState;
            }

            set
            {
                if (value == boolDisplayState) return;
                boolDisplayState = value;
                OnPropertyChanged(nameof(BoolDisplayState));
            }
        }

        public LedStatus LedStatus
        {
            get
            {
                return currentLedStatus;
            }

            set
            {
                if (value == currentLedStatus) return;
                currentLedStatus = value;
                switch (currentLedStatus)
                {
                    case LedStatus.On:
                    case LedStatus.Off:
                    case LedStatus.NotSet:
                        // Any steady status drops the flash subscription so ticks stop changing
                        // BoolLedState.
                        Singleton<FlashThread>.Instance.Event -= OnFlash;
                        break;
                    case LedStatus.Flash:
                    case LedStatus.FastFlash:
                        // Removing before adding keeps at most one subscription when the status
                        // moves between Flash and FastFlash.
                        Singleton<FlashThread>.Instance.Event -= OnFlash;
                        Singleton<FlashThread>.Instance.Event += OnFlash;
                        break;
                }
                OnPropertyChanged(nameof(LedStatus));
            }
        }
        #endregion

        private void CreateCommands()
        {
            ActualPressCommand = new SimpleCommand { ExecuteDelegate = ExecutePress };
            ActualPressOnlyCommand = new SimpleCommand { ExecuteDelegate = ExecutePressOnly };
            ActualOnCommand = new SimpleCommand { ExecuteDelegate = ExecuteOn };
            ActualOffCommand = new SimpleCommand { ExecuteDelegate = ExecuteOff };
            ActualReleaseCommand = new SimpleCommand { ExecuteDelegate = ExecuteRelease };
            ActualPrePressCommand = new SimpleCommand { ExecuteDelegate = ExecutePrePress };
        }

        #region Send methods

        public void SendPress()
        {
            // Only enqueues; DoPress runs when the shared queue reaches it, not inside this call.
            // The other Send methods work the same way.
            s_actionQueue.EnqueueTask(DoPress);
        }

        public void SendPressOnly()
        {
            s_actionQueue.EnqueueTask(DoPressOnly);
        }

        public void SendOn()
        {
            s_actionQueue.EnqueueTask(DoOn);
        }

        public void SendOff()
        {
            s_actionQueue.EnqueueTask(DoOff);
        }

        public void SendRelease()
        {
            s_actionQueue.EnqueueTask(DoRelease);
        }

        public void SendPrePress()
        {
            s_actionQueue.EnqueueTask(DoPrePress);
        }
        #endregion

        private void OnProcessDisconnectChanged(object sender, EventArgs e)
        {
            // A Release is sent only for an outstanding hold. For example, SendPressOnly followed
            // by a disconnect change sends one Release and clears the flag.
            if (!switchHeld) return;
            EventAssignerControl.Send(SwitchValueEventArgs.Release);
            switchHeld = false;
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Only invalid output changes state here; valid output leaves the LED as it is until
            // the next display value arrives.
            if (e.OutputValid != OutputValidity.OutputValid)
            {
                BoolLedState = false;
                BoolDisplayState = false;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Values that are not LED values are ignored and leave the current state unchanged.
            if (!(e is LedValueEventArgs led)) return;

            var ledStatus = led.LedStatus;
            // The shown colour comes from the LED's colour combined with BaseColour.
            MainColour = LedColour.GetDisplayColour(led.MainColour, BaseColour);
            // Assigning LedStatus first updates the flash subscription before the lit state below
            // is worked out.
            LedStatus = ledStatus;
            // LedStatus was assigned on the line above, so both checks read the same new status.
            // NotSet and Off show as dark, and so does any status while output is invalid. A
            // flashing status starts lit until the first flash tick.
            BoolLedState = BoolDisplayState = OutputValid == OutputValidity.OutputValid && ledStatus != LedStatus.NotSet && LedStatus != LedStatus.Off;
        }

        private void OnFlash(object sender, FlashDataEventArgs e)
        {
            // Ticks come from the flash thread, so the change is passed through UpdateUI rather
            // than applied directly.
            UpdateUI(() =>
            {
                // With invalid output, ticks are ignored and the LED stays dark as HandlePrepare
                // left it.
                if (OutputValid != OutputValidity.OutputValid) return;

                // Steady statuses leave BoolLedState alone, which covers a tick that is handled
                // after the status has stopped flashing.
                switch (LedStatus)
                {
                    case LedStatus.Flash:
                        BoolLedState = e.FlashOn;
                        break;
                    case LedStatus.FastFlash:
                        BoolLedState = e.FastFlashOn;
                        break;
                }
            }, false);
        }

        #region Events

        /// <summary>
        /// Occurs when the LED state changes.
        /// </summary>
        public event EventHandler BoolLedStateChanged;

        protected virtual void OnBoolLedStateChanged()
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null dereference.
            var handler = BoolLedStateChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Every Execute method ignores the command parameter and only queues the matching action.
        /// </summary>
        private void ExecutePress(object parameter)
        {
            SendPress();
        }

        private void ExecutePressOnly(object parameter)
        {
            SendPressOnly();
        }

        private void ExecuteOn(object parameter)
        {
            SendOn();
        }

        private void ExecuteOff(object parameter)
        {
            SendOff();
        }

        private void ExecuteRelease(object parameter)
        {
            SendRelease();
        }

        private void ExecutePrePress(object parameter)
        {
            SendPrePress();
        }

        private void DoPress()
        {
            // Each Do method does nothing, not even update switchHeld, while no assigner control
            // has been built.
            if (EventAssignerControl == null) return;

            // switchHeld is true only between the two sends, so a disconnect change handled in
            // that window can send an extra Release.
            switchHeld = true;
            EventAssignerControl.Send(SwitchValueEventArgs.Press);
            EventAssignerControl.Send(SwitchValueEventArgs.Release);
            switchHeld = false;
        }

        private void DoPressOnly()
        {
            if (EventAssignerControl == null) return;

            switchHeld = true;
            // Leaves the switch held until a Release, On, Off or disconnect change sends a
            // Release.
            EventAssignerControl.Send(SwitchValueEventArgs.Press);
        }

        private void DoOn()
        {
            if (EventAssignerControl == null) return;
            // On and Off are each followed by a Release and clear switchHeld, so they also end a
            // hold from PressOnly or PrePress.
            EventAssignerControl.Send(SwitchValueEventArgs.On);
            EventAssignerControl.Send(SwitchValueEventArgs.Release);
            switchHeld = false;
        }

        private void DoOff()
        {
            if (EventAssignerControl == null) return;
            EventAssignerControl.Send(SwitchValueEventArgs.Off);
            EventAssignerControl.Send(SwitchValueEventArgs.Release);
            switchHeld = false;
        }

        private void DoRelease()
        {
            if (EventAssignerControl == null) return;
            EventAssignerControl.Send(SwitchValueEventArgs.Release);
            switchHeld = false;
        }

        private void DoPrePress()
        {
            if (EventAssignerControl == null) return;
            EventAssignerControl.Send(SwitchValueEventArgs.PrePress);
            // PrePress counts as a hold, so a later Release action or disconnect change will send
            // a Release for it.
            switchHeld = true;
        }
    }
}
