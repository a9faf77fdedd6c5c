using System;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.Severity;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A value visible to function tables that can be updated and read programatically. Typical generic types are
    /// boolean, int and string, but any type can be used providing the function table in the controller can make use of them.
    /// AssignerVariable objects are defined at start-of-day by the main body of an application; usually there will be at least
    /// one that is read from and actions taken accordingly, and another that is written with an indicator of success
    /// or failure of the actions.
    /// 
    /// NB a function type of AssignerFunctionLocation.ApplicationDefined should be used for all input variables, and one of; 
    /// AssignerFunctionLocation.ApplicationDefined or AssignerFunctionLocation.ControllerDefined for
    /// output variables. For variables defined with AssignerFunctionLocation.ApplicationDefined, the controller will
    /// perform the correct network surface assignment at start of day.
    /// </summary>
    /// <typeparam name="T">Type of value to be used.</typeparam>
    public class AssignerVariable<T> : AssignerVariable
    {
        #region Constructors and Destructors
        
        public AssignerVariable(string name, AssignerFunctionLocation location)
        {
            m_name = name;
            // Both the application-defined function and the name looked up by controller-defined
            // variables use the "_Function" suffix.
            string functionName = name + "_Function";

            // if application-defined location used, set up an assigner function, assign control, and attach function to control
            if (location == AssignerFunctionLocation.Here)
            {
                // are there any existing assigner functions
                if (!s_assignerFunctions.ContainsKey(name))
                {
                    var assignerFunction = new AssignerVariableFunction<T>(functionName, 0, AssignerRegularity.PerAssigner, 0);
                    s_assignerFunctions.Add(name, assignerFunction);
                }

                // If the existing function was created for a different T, the cast yields null and
                // this variable gets no function, no events and no initial value.
                m_assignerFunction = s_assignerFunctions[name] as AssignerVariableFunction<T>;

                if (m_assignerFunction != null)
                {
                    m_assignerFunction.ValueSet += SetValueFromFunction;

                    // if previous value stored in last displayed value set m_value
                    if (m_assignerFunction.LastDisplayedValue is GenericValueEventArgs genericValueEventArg)
                        m_value = (T)genericValueEventArg.Value;
                }
            }
            else  // otherwise create a control and assign it, also attach a function to the control and set notification that the function has changed
            {
                // The control is assigned by function name and location, and from then on it
                // reports display and prepare changes for that function.
                m_assignerControl = new AutoEventAssignerControl(name + "_Control", AssignerRegularity.PerAutomatic, 0, 0);
                m_assignerControl.DisplayChanged += Function_ValueChanged;
                m_assignerControl.PrepareChanged += ControlPrepareChanged;

                // Event handlers are attached before assignment so that no callback raised during
                // assignment is lost.
                Assigner.TheAssigner.AssignByName(m_assignerControl, functionName, AssignerRegularity.PerAssigner, 0, 0, location);
            }

            // Registered last, after construction has finished.
            AddToList(this);
        }
        #endregion

        #region Internal Private and Protected Constants, Members and Methods

        protected override void Show(string preamble)
        {
            Console.WriteLine("{0}Name:\"{1}\"", preamble, m_name);
            Console.WriteLine("{0}Value:{1}", preamble, m_value);
            Console.WriteLine("{0}Value Set:{1}", preamble, m_valueReady);

            if (m_assignerFunction != null)
            {
                Console.WriteLine("{0}Function:", preamble);
                m_assignerFunction.Show(preamble + "    ");
            }

            if (m_assignerControl != null)
            {
                Console.WriteLine("{0}Control:", preamble);
                m_assignerControl.Show(preamble + "    ");
            }
        }
        #endregion

        #region Private Constants and Members

        private readonly AssignerVariableFunction<T> m_assignerFunction;
        private readonly AutoEventAssignerControl m_assignerControl;
        #endregion

        #region Private Methods

        // called by notification from control that value is ready
        private void ControlPrepareChanged(object sender, PrepareEventArgs e)
        {
            bool valueReady;
            // Only the flag is read under the lock; the send runs outside it so the lock is not
            // held during network work.
            lock (m_valueSync)
            {
                valueReady = m_valueReady;
            }

            // if the value has been set, send to control
            if (valueReady)
                Task.Run(() => SendValueTask());
        }

        // send value to control
        private void SendValueToControl()
        {
            // Reads Value, so it sends the latest value at send time, not the value when the task
            // was queued.
            m_assignerControl.Send(new GenericValueEventArgs(Value));
        }

        // send value to control from a worker thread, reporting any failure
        private void SendValueTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("AssignerVariable.SendValue");
                SendValueToControl();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ControlPrepareChanged: {0}", e);
                // Rethrowing on a worker task only ends the process if the environment is set to
                // terminate on unhandled exceptions.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                // Runs even after an exception, so the pooled thread does not keep this debug
                // name.
                ThreadManager.ClearDebugName();
            }
        }

        // called by notification from control that its function has changed
        private void Function_ValueChanged(object sender, ValueEventArgs e)
        {
            // The cast throws if the controller sends a value that is not a T.
            if (e is GenericValueEventArgs genericValueEventArg)
                SetValueFromFunction((T)genericValueEventArg.Value);
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Event to be invoked when value of AssignerVariable is set. Useful when the variable has been set externally
        /// rather than by polling the value. 
        ///     @code
        ///     public void DIOControl_InputChangedValueHasBeenMade(string name, T value)
        ///     @endcode
        /// The attached function has the form:
        /// <list type="string">
        /// <item><paramref name="name">The name of the AssignerVariable object making the call.</paramref></item>
        /// <item><paramref name="value">The value that has been set.</paramref></item>
        /// </list>
        /// This "hook" allows a DIO object to call in when the value is set (reducing resource needed to poll on
        /// a continuing basis).
        /// </summary>
        public event AssignerVariableValueChanged<T> OnValueChanged;

        // method called by control to pass value; fire event (if any)
        private void SetValueFromFunction(T input)
        {
            // Incoming values do not set m_valueReady, so only a local set is sent again when the
            // control is re-prepared.
            lock (m_valueSync)
            {
                m_value = input;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "AssignerVariable \"{0}\" SetValue called with {1}", m_name, input);
            // Raised on the caller's thread, outside the lock, so handlers may read Value without
            // deadlock.
            if (OnValueChanged != null)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "    - and calling OnValueChanged...");
                OnValueChanged(m_name, input);
            }
        }
        #endregion

        #region Internal Members and Methods
        
        /// <summary>
        /// Value associated with variable. When 'get' received, will only return valid if value set by 'set' operation.
        /// The type of the value is the type used when defining the variable. Some possibilities:
        /// <list type="string">
        /// <item><value>bool</value></item>
        /// <item><value>int</value></item>
        /// <item><value>string</value></item>
        /// <item><value>Size</value></item>
        /// </list>
        /// To allow for signalling via assigner_variables it may be prudent to define additional
        /// types such as AssignerEvent (see signalling_example.cs).
        /// </summary>
        public T Value
        {
            set
            {
                // set the value and ready flag
                lock (m_valueSync)
                {
                    m_value = value;
                    // The ready flag marks that the application has set a value, which
                    // ControlPrepareChanged uses to resend it.
                    m_valueReady = true;
                }

                // send the value out via either the display(s) attached to the function or the control (both cannot co-exist)
                if (m_assignerFunction != null)
                    m_assignerFunction.SendToDisplays(new GenericValueEventArgs(value));
                else
                    m_assignerControl?.Send(new GenericValueEventArgs(value));
            }
            get
            {
                lock (m_valueSync)
                {
                    // Every read is traced and holds the lock while the trace is written.
                    s_trace.TraceEvent(TraceEventType.Information, 0, "AssignerVariable \"{0}\" returning {1}", m_name, m_value);
                    return m_value;
                }
            }
        }
        #endregion

        #region Private Members and Methods

        // value container that is manipulated via get/set
        private readonly object m_valueSync = new object();
        private readonly string m_name;
        private T m_value;
        private bool m_valueReady;
        #endregion
    }
}
