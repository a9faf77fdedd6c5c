/*
 * Domain is the abstract base for a network entity identified by an Address and an Index. It holds
 * a validated name, an optional array of parameters and a pair of aliasing addresses. Each change
 * raises its own public event, or none for parameters, and then the internal IDHasChanged event
 * with arguments that carry the Address. Name and aliasing changes also call
 * OnSerializedDataChanged. The decoration parts feed Assemble: the standard form lists the
 * address, the parameter count and subclass parts, while the verbose form also asks the global
 * redirector and lists aliases and tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains
{
    [DataContract]
    public abstract class Domain : NetEntity<Address>, IAddressed, INetDecoratable, INetDecoratableParts, INameable, IDeepCloneable
    {
        internal static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SolraLor.Domain");

        #region Constructor / copy constructor / cloning / setup / teardown

        /// <summary>
        /// Assigning Name runs the full setter, including a derived ValidateName override, before
        /// the derived constructor body. Because m_name starts as "", a default name of "" raises
        /// no events, while "Dom" raises NameChanged and IDHasChanged.
        /// </summary>
        protected Domain(ushort index, Address address, string defaultName)
        {
            PriroraAssert.Assert(defaultName != null);
            Index = index;
            Address = address;
            m_defaultName = defaultName;
            Name = DefaultName;
        }

        /// <summary>
        /// Parameters are deep-cloned so the copy and the source never share Parameter instances,
        /// but alias addresses are copied as plain values. The synchronization object is not
        /// copied; the field initializer gives the copy its own.
        /// </summary>
        protected Domain(Domain other) : base(other)
        {
            PriroraAssert.Assert(other != null);
            Index = other.Index;
            Address = other.Address;
            m_defaultName = other.m_defaultName;
            m_name = other.m_name;
            m_aliasing = other.m_aliasing;
            m_aliasedBy = other.m_aliasedBy;
            var parameters = other.m_parameters;
            m_parameters = parameters != null ? parameters.DeepClones().ToArray() : null;
        }

        /// <summary>
        /// Data contract deserialization skips constructors and field initializers, so the lock
        /// object must be created here. The default name is set to empty so that the DefaultName
        /// assertion holds.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            m_synchronizationObject = new object();
            m_defaultName = string.Empty;
        }

        internal abstract void AdjustParentAddress(IAddressed item);

        public abstract object DeepClone();

        #endregion

        public static readonly Address NoAlias = AliasingConfiguration.NoAlias;

        #region Serialization

        /// <summary>
        /// Order 2 puts the name after Index, which is Order 1, in the serialized form.
        /// </summary>
        [DataMember(Order = 2, Name = "Name")] private string m_name = "";

        private string m_defaultName;

        private object m_synchronizationObject = new object();

        #endregion

        #region NetID & Address

        public override Address NetID
        {
            get { return Address; }
        }

        public Address Address { get; protected set; }

        [DataMember(Order = 1)]
        public ushort Index { get; protected set; }

        #endregion

        #region Naming

        /// <inheritdoc/>
        public string Name
        {
            get { return m_name; }
            set
            {
                // A rejected name is dropped silently, and validation runs outside the lock.
                if (!ValidateName(value))
                    return;

                string prevName;
                // The compare and swap is done under the lock so that concurrent setters each
                // record a correct previous name. Events are raised only after the lock is
                // released, so handlers never run while it is held.
                lock (m_synchronizationObject)
                {
                    if (m_name == value)
                        return;

                    prevName = m_name;
                    m_name = value;
                }

                var e = new NameChangedEventArgs<Address>(Address, prevName, value);
                OnNameChanged(e);
                OnIDHasChangedExt(e);
                OnSerializedDataChanged();
            }
        }

        protected virtual bool ValidateName(string name)
        {
            return true;
        }

        /// <inheritdoc/>
        public string DefaultName
        {
            get
            {
                PriroraAssert.Assert(m_defaultName != null);
                return m_defaultName;
            }
        }

        public event EventHandler<NameChangedEventArgs> NameChanged;

        private void OnNameChanged(NameChangedEventArgs<Address> e)
        {
            NameChanged?.Invoke(this, e);
        }
        #endregion

        #region Parameters

        /// <summary>
        /// The field is read into a local once, so a concurrent ClearParameters between the null
        /// check and Length cannot cause a null dereference.
        /// </summary>
        public int ParameterCount
        {
            get
            {
                var parameters = m_parameters;
                return parameters == null ? 0 : parameters.Length;
            }
        }

        internal Parameter[] Parameters
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// Returns None when there are no parameters; otherwise it returns the family of the first
        /// parameter. An empty array yields the default value of Families.
        /// </summary>
        public Families ParameterFamily
        {
            get
            {
                var parameters = m_parameters;
                return parameters == null
                    ? Families.None
                    : parameters.Select(p => p.Family).FirstOrDefault();
            }
        }

        /// <summary>
        /// The caller's array is stored directly, not copied, and any previous parameters are not
        /// disposed here. Only IDHasChanged is raised.
        /// </summary>
        public void AssociateParameters(Parameter[] parameters)
        {
            PriroraAssert.Assert(parameters != null && PriroraAssert.ForAll(parameters, p => p != null));
            m_parameters = parameters;
            OnIDHasChangedExt(new ParametersEventArgs<Address>(Address, parameters));
        }

        /// <summary>
        /// When parameters are already null, the early return raises no event.
        /// </summary>
        public void ClearParameters()
        {
            if (m_parameters == null)
                return;

            m_parameters = null;
            OnIDHasChangedExt(new ParametersEventArgs<Address>(Address, null));
        }

        private Parameter[] m_parameters;

        #endregion

        #region Aliasing

        public Address AliasedBy
        {
            get { return m_aliasedBy; }
            // Only AliasTo and Unalias of the aliasing domain reach this setter. It fires this
            // domain's own notification when the value actually changes.
            private set
            {
                if (m_aliasedBy == value)
                    return;

                m_aliasedBy = value;
                NotifyAliasingChanged();
            }
        }

        public Address Aliasing
        {
            get { return m_aliasing; }
        }

        [DataMember(EmitDefaultValue = false, Name = "AliasedBy")]
        private Address m_aliasedBy;

        [DataMember(EmitDefaultValue = false, Name = "Aliasing")]
        private Address m_aliasing;

        /// <summary>
        /// A domain that is itself aliased by another cannot alias, and an existing alias blocks
        /// unless force is set. Example: when A with no alias calls AliasTo(B), A stores B's
        /// address, takes B's NetStatus, and sets B.AliasedBy to A, which notifies B first and then
        /// A. Calling it again with B returns true with no events.
        /// </summary>
        internal bool AliasTo(Domain target, bool force = false)
        {
            PriroraAssert.Assert(target != null);
            if (AliasedBy != NoAlias)
                return false;

            if (!force && m_aliasing != NoAlias)
                return false;

            var address = target.Address;
            if (m_aliasing == address)
                return true;

            m_aliasing = address;
            NetStatus = target.NetStatus;
            target.AliasedBy = Address;

            NotifyAliasingChanged();
            return true;
        }

        /// <summary>
        /// This succeeds only when this domain currently aliases dest. It clears both sides,
        /// notifying dest before itself.
        /// </summary>
        internal bool Unalias(Domain dest)
        {
            PriroraAssert.Assert(dest != null);
            if (m_aliasing != dest.Address)
                return false;

            m_aliasing = NoAlias;
            dest.AliasedBy = NoAlias;

            NotifyAliasingChanged();
            return true;
        }

        /// <summary>
        /// Both fields are written directly, bypassing the AliasedBy setter, so exactly one
        /// notification fires even when nothing changed. A configuration for another subject
        /// throws.
        /// </summary>
        public void UpdateAliasingConfiguration(AliasingConfiguration aliasingConfiguration)
        {
            PriroraAssert.Assert(aliasingConfiguration != null);

            if (aliasingConfiguration.Subject != Address)
                throw new ArgumentException("Provided configuration specifies a different subject", nameof(aliasingConfiguration));

            m_aliasing = aliasingConfiguration.Aliasing;
            m_aliasedBy = aliasingConfiguration.AliasedBy;
            NotifyAliasingChanged();
        }

        private void NotifyAliasingChanged()
        {
            // The event carries a fresh snapshot of all three addresses, not a live view.
            var ev = new AliasingConfigurationEventArgs(new AliasingConfiguration(Address, AliasedBy, Aliasing));
            OnAliasingConfigurationChanged(ev);
            OnIDHasChangedExt(ev);
            OnSerializedDataChanged();
        }

        public event EventHandler<AliasingConfigurationEventArgs> AliasingConfigurationChanged;

        private void OnAliasingConfigurationChanged(AliasingConfigurationEventArgs e)
        {
            AliasingConfigurationChanged?.Invoke(this, e);
        }

        #endregion

        #region NetStatus & Layers & Tags overrides

        /// <summary>
        /// Each base change handler runs first; then the change is forwarded to IDHasChanged with
        /// matching typed arguments.
        /// </summary>
        protected override void HandleNetStatusChanged()
        {
            base.HandleNetStatusChanged();
            OnIDHasChangedExt(new NetworkStatusEventArgs<Address>(Address, NetStatus));
        }

        protected override void HandleLayersChanged()
        {
            base.HandleLayersChanged();
            OnIDHasChangedExt(new LayersEventArgs<Address>(Address, Layers));
        }

        protected override void HandleTagsChanged()
        {
            base.HandleTagsChanged();
            OnIDHasChangedExt(new TagsEventArgs<Address>(Address, Tags));
        }

        #endregion

        #region Extended Events

        internal event EventHandler IDHasChanged;

        /// <summary>
        /// The constraint ensures that every argument type passed to IDHasChanged exposes an
        /// Address identifier.
        /// </summary>
        private void OnIDHasChangedExt<T>(T e) where T : EventArgs, IHasId<Address>
        {
            IDHasChanged?.Invoke(this, e);
        }

        #endregion

        #region INetDecorateble Members

        public string ToDecoratedString(DecoratedStringFlags flags)
        {
            return this.Assemble(flags);
        }

        #endregion

        #region Decoration

        /// <summary>
        /// Parts are emitted in this order: decorated address, parameter count (only when nonzero),
        /// then subclass parts.
        /// </summary>
        IEnumerable<string> INetDecoratableParts.GetStandardParts(DecoratedStringFlags flags)
        {
            yield return Address.ToDecoratedString(flags);

            var parameters = m_parameters;
            if (parameters != null && parameters.Length > 0)
            {
                yield return string.Format("[parameter count: {0}]", parameters.Length);
            }

            foreach (var p in GetStandardStringParts())
                yield return p;
        }

        IEnumerable<string> INetDecoratableParts.GetVerboseParts(DecoratedStringFlags flags)
        {
            yield return string.Format("[{0}] [status: {1}]", Address, NetStatus);

            var parameters = m_parameters;
            if (parameters != null && parameters.Length > 0)
            {
                yield return string.Format("Parameters ({0}):", parameters.Length);

                foreach (var p in parameters)
                    yield return " " + p;
            }

            // The redirector comes from the NetManager singleton. When the domain is redirected
            // elsewhere, only the "Redirected to" line is produced and the reverse lookup is
            // skipped.
            var redirector = NetManager.Instance.Domains.Redirector;
            var reference = redirector.GetRedirectedDomain(Address);
            if (reference != this)
            {
                yield return "Redirected to: " + reference.ToDecoratedString(DecoratedStringFlags.SingleLine);
            }
            else
            {
                reference = redirector.GetOriginalDomain(Address);
                if (reference != this)
                    yield return "Redirected from: " + reference.ToDecoratedString(DecoratedStringFlags.SingleLine);
            }

            yield return string.Format("Layers: {0}", Layers);

            if (Aliasing != NoAlias)
                yield return "Aliasing: " + Aliasing.ToDecoratedString(DecoratedStringFlags.SingleLine);

            if (AliasedBy != NoAlias)
                yield return "Aliased by: " + AliasedBy.ToDecoratedString(DecoratedStringFlags.SingleLine);

            foreach (var p in GetVerboseStringParts())
                yield return p;

            var tagsString = TagsString;
            if (!string.IsNullOrEmpty(tagsString))
                yield return tagsString;
        }

        /// <summary>
        /// Hooks for subclasses to append parts; the default yields nothing.
        /// </summary>
        protected virtual IEnumerable<string> GetStandardStringParts()
        {
            yield break;
        }

        protected virtual IEnumerable<string> GetVerboseStringParts()
        {
            yield break;
        }

        #endregion

        #region Dispose pattern

        /// <summary>
        /// Each parameter is disposed and the array dropped, and all event handlers are cleared so
        /// subscribers are released. The base disposal sits in finally so it still runs if a
        /// parameter's Dispose throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Release parameters
                    var parameters = m_parameters;
                    if (parameters != null)
                    {
                        foreach (var param in parameters)
                            param.Dispose();
                        m_parameters = null;
                    }

                    NameChanged = null;

                    AliasingConfigurationChanged = null;

                    IDHasChanged = null;
                }
            }
            finally
            {
                // call base.Dispose(bool) to clean up base
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
