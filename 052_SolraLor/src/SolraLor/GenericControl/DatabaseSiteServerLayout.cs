/*
 * Binds a plugin's text value to the name of a Domain. Values written to the plugin are copied
 * into Domain.Name, and name changes raised by the domain are fed back as the plugin's value. The
 * domain reference is read and swapped under a Monitor lock, and each swap moves the NameChanged
 * subscription to the new domain. Whenever the domain or RebuildControl changes, InsertReference
 * recomputes the input and output validity on GenericAssignerFunction.
 */
using GenericFunction;
using SolraLor.SourceControl;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Connect a site name.
    /// </summary>
    public class DatabaseSiteServerLayout : Plugin
    {
        /// <summary>
        /// Lock object for timerSet, taken by both accessors of ShowRegistry. Monitor is
        /// re-entrant, so InsertReference can read ShowRegistry again while the setter still holds
        /// the lock.
        /// </summary>
        private readonly object versionDisposed = new object();
        private Domain timerSet;
        /// <summary>
        /// Backing field of RebuildControl; it is read and written without the lock.
        /// </summary>
        private bool propStoreEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseSiteServerLayout"/> class.
        /// </summary>
        public DatabaseSiteServerLayout(FunctionId nextPropStore, string syncObjectCache)
            : base(new TextValueEventArgs(syncObjectCache))
        {
            ReduceDatabase(new DialogList(nextPropStore, new[] { PatternGuidProvider.Name }, this),
                new BitmapLayout(this, DStoragePrjItemType.SiteItem),
                new DeploymentScope(this));
            // Runs after the parts are registered, so the starting validity matches having no
            // domain: input Visible, output ChainFilled.
            InsertReference();
        }

        /// <summary>
        /// Gets or sets the domain.
        /// </summary>
        /// <value>The domain.</value>
        public Domain ShowRegistry
        {
            get
            {
                bool lockTaken = false;
                Domain result;
                try
                {
                    System.Threading.Monitor.Enter(versionDisposed, ref lockTaken);
                    result = timerSet;
                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(versionDisposed);
                }
                return result;
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(versionDisposed, ref lockTaken);

                    // Assigning the same domain again returns early, so its handler is not
                    // subscribed twice and validity is not recomputed.
                    if (ReferenceEquals(timerSet, value))
                        return;

                    // The handler moves from the old domain to the new one, so only the current
                    // domain can reach LoadDomain.
                    if (!ReferenceEquals(timerSet, null))
                        timerSet.NameChanged -= LoadDomain;

                    timerSet = value;

                    if (!ReferenceEquals(timerSet, null))
                        timerSet.NameChanged += LoadDomain;

                    InsertReference();
                }
                finally
                {
                    if (lockTaken)

                        System.Threading.Monitor.Exit(versionDisposed);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [broadcast name change].
        /// </summary>
        /// <value><c>true</c> if [broadcast name change]; otherwise, <c>false</c>.</value>
        public bool RebuildControl
        {
            get { return propStoreEnabled; }
            set
            {
                if (propStoreEnabled == value)
                    return;
                propStoreEnabled = value;
                InsertReference();
            }
        }

        /// <summary>
        /// Inserts the reference.
        /// </summary>
        private void InsertReference()
        {
            // There are three outcomes. No domain gives Visible and ChainFilled. A domain with
            // RebuildControl false gives Visible and InputsFilled. A domain with RebuildControl
            // true gives Connected and InputsFilled.
            var referenceExistent = !ReferenceEquals(ShowRegistry, null);
            var outputConnected = referenceExistent;
            var inputConnected = referenceExistent && RebuildControl;
            GenericAssignerFunction.SetInputValidity(inputConnected ? InputValidity.Connected : InputValidity.Visible, true);
            GenericAssignerFunction.SetOutputValidity(outputConnected ? OutputValidity.InputsFilled : OutputValidity.ChainFilled, true);
        }

        /// <summary>
        /// Writes the plugin's text into the bound domain's name. It does nothing without a domain
        /// or when CurrentValue is not a TextValueEventArgs.
        /// </summary>
        protected override void UpdateHardware()
        {
            var variableEvent = ShowRegistry;
            if (ReferenceEquals(variableEvent, null))
                return;

            var syncObjectCache = CurrentValue as TextValueEventArgs;
            if (ReferenceEquals(syncObjectCache, null))
                return;

            variableEvent.Name = syncObjectCache.TxtValue;
        }
        /// <summary>
        /// Pushes the domain's new name back as this plugin's value, with false as DisposeContext's
        /// second argument.
        /// </summary>
        private void LoadDomain(object sender, NameChangedEventArgs e)
        {
            var propStore = ShowRegistry;
            if (ReferenceEquals(propStore, null))
                return;
            DisposeContext(new TextValueEventArgs(propStore.Name), false);
        }
    }
}
