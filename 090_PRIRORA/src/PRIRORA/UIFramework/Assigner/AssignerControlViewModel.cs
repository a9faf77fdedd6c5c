using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Base of the view models bound to one assigner control: it builds the control in a scope,
    /// hands the control's prepare and display data to the derived class, and sends the user's
    /// changes through the control to the function assigned to it.
    /// </summary>
    public abstract class AssignerControlViewModel : ViewModel, IBuildsAssignerControl
    {
        private InputValidity inputValid = InputValidity.InputValidUnknown;
        private OutputValidity outputValid = OutputValidity.OutputValidUnknown;
        private LedColourType mainColour;

        protected AssignerControlViewModel()
        {
        }

        /// <summary>
        /// The control built by <see cref="BuildAssignerControl"/>; null until then.
        /// </summary>
        public EventAssignerControl EventAssignerControl { get; private set; }

        public InputValidity InputValid
        {
            get { return inputValid; }
            private set
            {
                if (value == inputValid) return;
                inputValid = value;
                InputValidityChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(InputValid));
            }
        }

        public OutputValidity OutputValid
        {
            get { return outputValid; }
            private set
            {
                if (value == outputValid) return;
                outputValid = value;
                OutputValidityChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(OutputValid));
            }
        }

        /// <summary>
        /// The colour the control shows.
        /// </summary>
        public LedColourType MainColour
        {
            get { return mainColour; }
            protected set
            {
                if (value == mainColour) return;
                mainColour = value;
                OnPropertyChanged(nameof(MainColour));
            }
        }

        /// <summary>
        /// The base colour of the function, from its last prepare data.
        /// </summary>
        protected LedColourType BaseColour { get; private set; }

        public event EventHandler InputValidityChanged;

        public event EventHandler OutputValidityChanged;

        /// <summary>
        /// Builds the control named <see cref="AssignerScope.NamePrefix"/> + <paramref name="name"/>
        /// with the scope's regularity, regular and index.
        /// </summary>
        public void BuildAssignerControl(AssignerScope assignerScope, string name)
        {
            var control = new EventAssignerControl(assignerScope.NamePrefix + name, assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
            control.PrepareChanged += OnControlPrepareChanged;
            control.DisplayChanged += OnControlDisplayChanged;
            EventAssignerControl = control;
            HandleAssignerControlBuilt();
        }

        public void AssignControlToFunction(NetworkFunctionId functionId)
        {
            AssignerLib.Assigner.TheAssigner.AssignById(EventAssignerControl, functionId, functionId.Location);
        }

        protected virtual void HandleAssignerControlBuilt()
        {
        }

        protected virtual void HandlePrepare(PrepareEventArgs e)
        {
        }

        protected virtual void HandleDisplay(ValueEventArgs e)
        {
        }

        protected void SendTouchOn()
        {
            SendTouchArgs(new TouchValueEventArgs(TouchEventType.TouchOn, 0));
        }

        protected void SendTouchOff()
        {
            SendTouchArgs(new TouchValueEventArgs(TouchEventType.TouchOff, 0));
        }

        protected virtual void SendTouchArgs(TouchValueEventArgs touchArgs)
        {
            EventAssignerControl?.Send(touchArgs);
        }

        /// <summary>
        /// The control is detached from its function and unregistered with the view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                UnloadAssignerControl();

            base.Dispose(disposing);
        }

        internal void UnloadAssignerControl()
        {
            EventAssignerControl control = EventAssignerControl;
            if (control != null)
            {
                EventAssignerControl = null;
                control.PrepareChanged -= OnControlPrepareChanged;
                control.DisplayChanged -= OnControlDisplayChanged;
                control.PrepareForDestroy();
            }
        }

        private void OnControlPrepareChanged(object sender, PrepareEventArgs e)
        {
            InputValid = e.InputValid;
            OutputValid = e.OutputValid;
            BaseColour = e.BaseColour;
            HandlePrepare(e);
        }

        private void OnControlDisplayChanged(object sender, ValueEventArgs e)
        {
            HandleDisplay(e);
        }
    }
}
