using System.Runtime.Serialization;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// Defines an aliasing configuration. An item can only be aliased by one other item,
    /// but it is possible to alias multiple items to one other item.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Address))]
    public sealed class AliasingConfiguration
    {
        /// <summary>
        /// Represents no aliasing configuration.
        /// </summary>
        public static readonly Address NoAlias;

        #region Fields

        /// <summary>
        /// The <see cref="Address"/> in this configuration that can be aliased.
        /// </summary>
        [DataMember] private readonly Address m_subject;

        /// <summary>
        /// The <see cref="Address"/> in this configuration that aliases.
        /// </summary>
        [DataMember] private readonly Address m_aliasedBy;

        /// <summary>
        /// The <see cref="Address"/> that the subject in this configuration is aliasing.
        /// </summary>
        [DataMember] private readonly Address m_aliasing;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of <see cref="AliasingConfiguration"/>.
        /// </summary>
        /// <param name="subject">The subject's <see cref="Address"/> that can be aliased to.</param>
        /// <param name="aliasedBy">The other <see cref="Address"/> that can alias the subject.</param>
        /// <param name="aliasing">
        /// The address that the subject is aliasing, <c>null</c> if the <paramref name="subject"/>
        /// being aliased is not aliasing another.
        /// </param>
        internal AliasingConfiguration(
            Address subject,
            Address aliasedBy,
            Address aliasing)
        {
            // No check is made that subject differs from aliasedBy or aliasing; the rule that only
            // one item can alias a given item is not enforced here.
            m_subject = subject;
            m_aliasedBy = aliasedBy;
            // Null means the subject is not aliasing anything.
            m_aliasing = aliasing;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="Address"/> in this configuration that can be aliased.
        /// </summary>
        public Address Subject => m_subject;

        /// <summary>
        /// Gets the <see cref="Address"/> in this configuration that aliases.
        /// </summary>
        public Address AliasedBy => m_aliasedBy;

        /// <summary>
        /// Gets the <see cref="Address"/> in this configuration that the
        /// <see cref="AliasingConfiguration.Subject"/> is aliasing,
        /// or <c>null</c> otherwise.
        /// </summary>
        public Address Aliasing => m_aliasing;
        
        #endregion
    }

    /// <summary>
    /// Provides event data for events containing <see cref="AliasingConfiguration"/>s.
    /// </summary>
    public class AliasingConfigurationEventArgs : IdEventArgs<Address>
    {
        /// <summary>
        /// The <see cref="AliasingConfiguration"/> this event is for.
        /// </summary>
        private readonly AliasingConfiguration m_aliasingConfiguration;

        /// <summary>
        /// Initialises a new instance of <see cref="AliasingConfigurationEventArgs"/>.
        /// </summary>
        /// <param name="aliasingConfiguration">
        /// The <see cref="AliasingConfiguration"/> this event is for.
        /// </param>
        public AliasingConfigurationEventArgs(AliasingConfiguration aliasingConfiguration)
            : base(aliasingConfiguration.Subject)
        {
            // The base IdEventArgs receives the subject, so the event identifies the subject
            // address; a null configuration throws before this line.
            m_aliasingConfiguration = aliasingConfiguration;
        }

        /// <summary>
        /// Gets the <see cref="AliasingConfiguration"/> this event is for.
        /// </summary>
        public AliasingConfiguration AliasingConfiguration => m_aliasingConfiguration;
    }
}
