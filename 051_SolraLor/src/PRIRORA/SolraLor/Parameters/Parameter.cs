using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;
using System.Xml.Serialization;

using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Permissions;

namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// An IParameter.
    /// </summary>
    [DataContract]
    [KnownType( "GetKnownTypes" )]
    public abstract class Parameter : IDeepCloneable, IDisposable
    {
        #region Parameter Constructors

        private Parameter()
        {
            // Taking the id and registering under one lock keeps ids unique and in the lookup
            // table even when parameters are built on several threads.
            lock ( s_parameters ) {
                ulong nextUId = s_nextRuntimeUId;
                ++s_nextRuntimeUId;

                m_runtimeUId = nextUId;
                // The table holds a strong reference until Dispose, so an instance that is never
                // disposed stays reachable for lookup.
                s_parameters[m_runtimeUId] = this;
            }
        }

        /// <summary>
        /// Creates a new instance of a Parameter with the name specified by <paramref name="name"/>.
        /// </summary>
        protected Parameter( string name )
            : this()
        {
            // Only asserted; a null name is not rejected any other way.
            PriroraAssert.Assert( name != null );

            Name = name;
            // Subclasses override this after the base constructor runs, as the gain types do with
            // decibels.
            DisplayAs = DisplayAs.DisplayAsUnknown;
        }

        // Used by DeepClone.
        protected Parameter( Parameter other )
            : this()
        {
            PriroraAssert.Assert( other != null );

            // The clone gets a new runtime id; enabled, active, read-only, family and colour are
            // not copied here.
            Name = string.Copy( other.Name );
            DisplayAs = other.DisplayAs;
        }

        #endregion Constructors

        internal static readonly SeverityTraceSource ms_traceSource = new SeverityTraceSource("SolraLor.Parameter");
        /// <summary>
        /// Returned to DataContractSerializer through the KnownType attribute, so subclasses
        /// serialized through a base reference must be listed here or added by AddKnownTypes.
        /// </summary>
        private static readonly HashSet<Type> s_knownTypes = new HashSet<Type> {
            // Types used by DeepClone()
            typeof(Parameter<bool>),
            typeof(Parameter<double>),
            typeof(Parameter<string>),

            // Custom extensions
            typeof(BoolParameter),
            typeof(IntParameter),
            typeof(GainParameter),
            typeof(FloatGainParameter),
            typeof(MeterSlotParameter),
            typeof(StringParameter),
            typeof(PulseParameter),
        };

        /// <summary>
        /// Adds one or more types to the list of serializable KnownTypes.
        /// This is a thread-safe operation.
        /// </summary>
        /// <param name="types">
        /// Zero or more types to add to the list of serializable types.
        /// </param>
        public static void AddKnownTypes( params Type[] types )
        {
            PriroraAssert.Assert( types != null );
            PriroraAssert.Assert( PriroraAssert.ForAll( types, t => t != null ) );

            lock ( s_knownTypes ) {
                // Types already present are skipped; adding the same type twice has no effect.
                s_knownTypes.AddRange( from type in types where !s_knownTypes.Contains( type ) select type );
            }
        }

        /// <summary>
        /// Returns an enumeration of every type that's serializable in this AppDomain.
        /// This is a thread-safe operation. The returned enumeration is a snapshot at
        /// the time that this method is called and won't contain any types added subsequently.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            lock ( s_knownTypes ) {
                // The list is copied while the lock is held, so callers can enumerate it while
                // AddKnownTypes runs on another thread.
                return s_knownTypes.ToList();
            }
        }

        #region Members for Monitoring

        /// <summary>
        /// Gets the value of this Parameter as an object.
        /// </summary>
        public abstract object ValueAsObject { get; }

        /// <summary>
        /// Gets the policy within this instance.
        /// </summary>
        public abstract PropagationPolicy PropagationPolicy { get; }

        #endregion Members for Monitoring

        #region Members for Controlling

        /// <summary>
        /// Gets the objects that are currently mapped to this Parameter.
        /// </summary>
        public abstract IMapsToParameter[] MappedObjects { get; }

        /// <summary>
        /// Gets the number of monitors bound to this Parameter.
        /// </summary>
        public abstract int MonitorCount { get; }

        /// <summary>
        /// Gets the number of controllers bound to this Parameter.
        /// </summary>
        public abstract int ControllerCount { get; }

        /// <summary>
        /// Binds an IParameterController to <paramref name="mapped"/>.
        /// </summary>
        /// <returns>True if <paramref name="mapped"/> was a controller, not a monitor, and was successfully attached.</returns>
        public abstract bool Attach( IMapsToParameter mapped, ControlLevel controlLevel );

        /// <summary>
        /// Removes the mapping to <paramref name="mapped"/> from this Parameter.
        /// </summary>
        /// <returns>True if <paramref name="mapped"/> was successfully detached.</returns>
        public abstract bool Detach( IMapsToParameter mapped );

        /// <summary>
        /// Propagates the value of the Parameter to the chosen mapped Controller.
        /// </summary>
        internal abstract bool RefreshAttachment( IMapsToParameter mapped, ControlLevel controlLevel );

        /// <summary>
        /// Propagates the value of the Parameter to the mapped Controllers without regard to the propagation policy.
        /// </summary>
        /// <returns>True if the value was propagated; false if this Parameter was read-only or had no controllers.</returns>
        public abstract bool BroadcastValue();

        #endregion Members for Controlling

        #region ICloneable Members

        /// <summary>
        /// Overriden in descendant classes to create new instance of the respective types
        /// that preserve the state and/or value, but do not share object references with
        /// sources. No new mapped objects are crated, however.
        /// </summary>
        /// <returns>The clone.</returns>
        public abstract object DeepClone();

        #endregion

        #region Members for internal state keeping

        /// <summary>
        /// Serialized under the contract name "Enabled"; that name is part of the wire format, so
        /// renaming the field does not change it.
        /// </summary>
        [DataMember( Name = "Enabled" )]
        private bool m_isEnabled = true;
        /// <summary>
        /// Enabled Parameters participate in updates as both controllers and monitors.
        /// Parameters that are not enabled do not participate in updates or control
        /// in any form and any subsequent updates of their value from elsewhere are completely
        /// supressed.
        /// </summary>
        public bool IsEnabled {
            get {
                return m_isEnabled;
            }
            set {
                // Setting the current value does nothing, so IsEnabledChanged is raised only on a
                // real change.
                if (m_isEnabled == value) {
                    return;
                }
                m_isEnabled = value;
                OnIsEnabledChanged();
            }
        }

        [DataMember( Name = "IsActive" )]
        private bool m_isActive = true;
        /// <summary>
        /// Active Parameters update their value continuously when they're Enabled.
        /// Mapped controllers to the parameter contribute to updates when the parameter
        /// is active and enabled.
        /// Parameters that are not active are not subject to periodic updates, but also
        /// do not suppress subsequent updates, as is the case when a Parameter is not Enabled.
        /// </summary>
        public bool IsActive {
            get {
                return m_isActive;
            }
            // Only subclasses can change activity; as with IsEnabled, the event is raised only on
            // a change.
            protected set {
                if (m_isActive == value) {
                    return;
                }
                m_isActive = value;
                OnIsActiveChanged();
            }
        }

        /// <summary>
        /// Not a data member, so the read-only state is not serialized.
        /// </summary>
        private bool m_isReadOnly;
        /// <summary>
        /// Read-only Parameters can have any number of controllers mapped; but none of them will actuate
        /// their value.
        /// </summary>
        public bool IsReadOnly {
            get {
                return m_isReadOnly;
            }
            protected set {
                if (m_isReadOnly == value) {
                    return;
                }
                m_isReadOnly = value;
                OnIsReadOnlyChanged();
            }
        }

        private Families m_family;
        /// <summary>
        /// Families are used to group similar paramters.
        /// </summary>
        public Families Family {
            get { return m_family; }
            // Unlike the states above, changing the family raises no event.
            set { m_family = value; }
        }

        /// <summary>
        /// Parameter colours are set by the parameter's source.
        /// </summary>
        public LedColourType Colour {
            get { return m_colour; }
            protected set { m_colour = value; }
        }

        #endregion

        #region Members for external descriptions

        /// <summary>
        /// Ids start at 0 and go up by one for each instance, under the s_parameters lock.
        /// </summary>
        private static ulong s_nextRuntimeUId;
        private readonly ulong m_runtimeUId;
        private static readonly Dictionary<ulong, Parameter> s_parameters = new Dictionary<ulong, Parameter>();

        public static Parameter LookupByRuntimeUId( ulong runtimeUId )
        {
            lock ( s_parameters ) {
                // An unknown id, or the id of a disposed parameter, gives null.
                return s_parameters.TryGetValueOrDefault( runtimeUId, (Parameter)null );
            }
        }

        /// <summary>
        /// An identifier for this parameter that is unique for the lifetime of the process that instanciated this object.
        /// </summary>
        public ulong RuntimeUId
        {
            get {
                return m_runtimeUId;
            }
        }

        private string m_name;
        /// <summary>
        /// Gets a string identifying this IParameter.
        /// </summary>
        [DataMember( Order = 1 )]
        public string Name
        {
            get {
                return m_name;
            }
            protected set {
                m_name = value;
            }
        }

        private DisplayAs m_displayAs;
        /// <summary>
        /// Order 2 puts it after Name (Order 1) in the serialized contract.
        /// </summary>
        [DataMember( Order = 2 )]
        public DisplayAs DisplayAs
        {
            get {
                return m_displayAs;
            }
            protected set {
                m_displayAs = value;
            }
        }

        #region Events

        /// <summary>
        /// Fired when the value of the IsEnabled property changes.
        /// </summary>
        public event EventHandler IsEnabledChanged;

        /// <summary>
        /// Triggers the IsEnabledChanged event.
        /// </summary>
        protected virtual void OnIsEnabledChanged()
        {
            EventHandler handler = IsEnabledChanged;
            if ( handler != null )
                handler( this, EventArgs.Empty );
        }

        /// <summary>
        /// Fired when the value of the IsActive property changes.
        /// </summary>
        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Triggers the IsActiveChanged event.
        /// </summary>
        protected virtual void OnIsActiveChanged()
        {
            EventHandler handler = IsActiveChanged;
            if ( handler != null )
                handler( this, EventArgs.Empty );
        }

        /// <summary>
        /// Fired when the value of the IsReadOnly property changes.
        /// </summary>
        public event EventHandler IsReadOnlyChanged;

        /// <summary>
        /// Triggers the IsReadOnlyChanged event.
        /// </summary>
        protected virtual void OnIsReadOnlyChanged()
        {
            EventHandler handler = IsReadOnlyChanged;
            if ( handler != null )
                handler( this, EventArgs.Empty );
        }

        #endregion

        #endregion

        #region object.ToString() Override

        public override string ToString()
        {
            // ValueAsObject and the counts are abstract, so subclass state must be ready before
            // this is called.
            return string.Format(
                "Parameter \"{0}\" [{1}] [monitors: {2}][controllers: {3}]",
                Name,
                ValueAsObject,
                MonitorCount,
                ControllerCount
            );
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Calling it more than once is harmless: the removal and the clearing simply repeat.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
        }

        protected virtual void Dispose( bool canDisposeManagedResources )
        {
            if ( canDisposeManagedResources ) {
                // IsReadOnlyChanged is not cleared here, so its handlers stay attached after
                // disposal.
                IsEnabledChanged = null;
                IsActiveChanged = null;

                lock ( s_parameters ) {
                    // After this, LookupByRuntimeUId returns null for this id; the id itself is
                    // never given out again.
                    s_parameters.Remove( m_runtimeUId );
                }
            }
        }

        #endregion

        private LedColourType m_colour;
    }
}
