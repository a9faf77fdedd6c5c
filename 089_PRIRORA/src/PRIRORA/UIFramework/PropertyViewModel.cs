/*
 * Base for view models that show one value of type TValue and send edits elsewhere. The shown
 * value changes only through Display, while writing Value forwards the new value to the
 * RequestSetValue delegate instead of storing it, so the displayed value updates only when Display
 * is later called. Replacing RequestSetValue or GetDefaultValue reruns RefreshProperties, which
 * sets local input validity from whether a setter delegate exists and rebuilds the SetToDefault
 * command from the default provider.
 */
using System;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework
{
    public abstract class PropertyViewModel<TValue> : ServerStateViewModel
    {
        private Action<TValue> m_requestSetValue;

        public Action<TValue> RequestSetValue
        {
            get => m_requestSetValue;
            set
            {
                // Delegate inequality compares targets and methods, so assigning an equal delegate
                // skips the refresh.
                if (m_requestSetValue != value)
                {
                    m_requestSetValue = value;
                    RefreshProperties();
                }
            }
        }

        private Func<TValue> m_getDefaultValue;

        public Func<TValue> GetDefaultValue
        {
            get => m_getDefaultValue;
            set
            {
                if (m_getDefaultValue != value)
                {
                    m_getDefaultValue = value;
                    RefreshProperties();
                }
            }
        }

        private TValue m_value;

        public virtual TValue Value
        {
            get => m_value;
            // The setter never writes m_value; a write is dropped when no setter delegate exists
            // or InputValidity is not InputValid.
            set
            {
                var requestSetValue = RequestSetValue;
                if (requestSetValue != null && InputValidity == InputValidity.InputValid)
                    requestSetValue(value);
            }
        }

        public virtual TValue DefaultValue
        {
            get
            {
                var provider = GetDefaultValue;
                // Without a provider the default is default(TValue), for example 0 for double or
                // null for a reference type.
                if (provider == null)
                    return default(TValue);
                return provider();
                
            }
        }

        private ICommand m_setToDefault;

        public ICommand SetToDefault
        {
            get => m_setToDefault;
            protected set
            {
                if (value != m_setToDefault)
                {
                    m_setToDefault = value;
                    OnPropertyChanged("SetToDefault");
                }
            }
        }

        private string m_legend;
        private string m_longLegend;

        public string Legend
        {
            get => m_legend;
            set => m_legend = value;
        }

        public string LongLegend
        {
            get => m_longLegend;
            set => m_longLegend = value;
        }

        protected PropertyViewModel()
        {
            // No delegates are set yet, so the following refresh leaves the model input-invalid
            // and SetToDefault as the shared disabled command.
            SetToDefault = CommandHelper.DoNothingCommand;
            RefreshProperties();
        }

        protected virtual void RefreshProperties()
        {
            LocalInputValidity = RequestSetValue != null ? InputValidity.InputValid : InputValidity.InputInvalid;

            var localGetDefaultValue = GetDefaultValue;
            if (localGetDefaultValue == null)
                SetToDefault = CommandHelper.DoNothingCommand;
            else
            {
                // The command captures the provider current at this refresh, while CanExecute
                // reads InputValidity on each query; executing writes the default through Value,
                // so it reaches RequestSetValue under the same validity check.
                SetToDefault = new SimpleCommand {CanExecuteDelegate = arg => (InputValidity == InputValidity.InputValid),
                                                  ExecuteDelegate = arg => Value = localGetDefaultValue()};
            }
        }
    
        public virtual bool Display(TValue value)
        {
            // Equality uses object.Equals, so displaying an equal value raises no events; when it
            // differs, ValueChanged fires before PropertyChanged for Value.
            bool different = !Equals(m_value, value);

            if (different)
            {
                m_value = value;

                OnValueChanged();
                OnPropertyChanged("Value");
            }

            // Returns true whether or not the value changed.
            return true;
        }

        public event EventHandler ValueChanged;

        protected virtual void OnValueChanged()
        {
            var handler = ValueChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Clearing the two delegates runs RefreshProperties twice, which resets
                    // SetToDefault to the disabled command; the later null assignment is what
                    // leaves it null.
                    RequestSetValue = null;
                    GetDefaultValue = null;
                    SetToDefault = null;
                    ValueChanged = null;
                }
            }
            finally
            {
                base.Dispose(disposing);  
            }
        }
    }
}
