using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Processing-order control whose menu is locked unless the input is valid and the lock state
    /// has been released.
    /// </summary>
    public class ProcessingOrderViewModel : AssignerControlViewModel, IUnlockable
    {
        private System.Collections.Generic.List<ProcessingOrderElement> _processingOrderChain;
        private bool _unlockState;

        public ProcessingOrderViewModel()
        {
            
            // Initialize commands
            BuildProcessingOrderCommands();

            // listen for input scope changes
            InputValidityChanged += OnInputScopeChanged;
        }

        /// <summary>
        /// Input validity is part of IsUnlocked, so the derived lock flag is re-announced whenever
        /// it changes.
        /// </summary>
        void OnInputScopeChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged("ProcOrderIsLocked");
        }

        public ICommand ProcessingOrderChangedCommand { get; protected set; }

        /// <summary>
        /// List of elements representing the current processing order if the source of the messages can be switched.
        /// </summary>
        public System.Collections.Generic.List<ProcessingOrderElement> ProcessingOrderChain
        {
            get { return _processingOrderChain; }
            set
            {
                // Compared by reference. HandleDisplay always supplies a fresh copy, so every
                // display notifies.
                if (Equals(value, _processingOrderChain)) return;
                _processingOrderChain = value;
                OnPropertyChanged("ProcessingOrderChain");
            }
        }

        private void BuildProcessingOrderCommands()
        {
            ProcessingOrderChangedCommand
                = new SimpleCommand { ExecuteDelegate = SendProcessingOrder };
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var args = e as ProcessingOrderValueEventArgs;
            if (args != null)
            {
                // Copied so that edits made through the view do not change the list held by the
                // incoming args.
                var copy = new System.Collections.Generic.List<ProcessingOrderElement>(args.ProcessingOrder);
                ProcessingOrderChain = copy;
            }
        }

        /// <summary>
        /// The behavior to enable/disable the ProcessingOrderMenuItem depends on multiple conditions.
        /// So be it.
        /// </summary>
        public bool ProcOrderIsLocked
        {
            get
            {
                return !IsUnlocked;
            }
        }

        /// <summary>
        /// Give the processing order menu item a few things to decide if it is allowed to respond to Open Menu requests.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is unlocked; otherwise, <c>false</c>.
        /// </value>
        public bool IsUnlocked
        {
            get
            {
                // Both conditions are required. An unlocked state with invalid input still reports
                // locked.
                return (InputValid.Equals(NetworkTypes.InputValidity.InputValid)
                        && _unlockState == true);
            }
        }

        public void SetUnlockState(bool unlockState)
        {
            _unlockState = unlockState;
            // Only ProcOrderIsLocked is announced. Bindings to IsUnlocked are not refreshed by
            // this call.
            OnPropertyChanged("ProcOrderIsLocked");
        }

        /// <summary>
        /// Sends the current chain as it is. Without an assigner control nothing is sent.
        /// </summary>
        private void SendProcessingOrder(object parameter)
        {
            // some assignable controls are just placeholders silently offering functionality (OakAssigner)
            if(EventAssignerControl != null)
                EventAssignerControl.Send(new ProcessingOrderValueEventArgs(ProcessingOrderChain));
        }
    }
}
