/*
 * Binds a text-valued control to a Domain's name in both directions. Setting TestLine moves the
 * NameChanged subscription from the old domain to the new one and recomputes validity. A hardware
 * update writes the control's text into the domain's Name, and a name change on the domain feeds
 * the new name back through ProcessForm with false. JoinAddin derives input and output validity
 * from whether a domain is set and from DeployFile.
 */
namespace SolraLor.GenericControl
{
    using GenericFunction;
    using GenericFunction.Configuration;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.NetworkTypes;

    public class DialogLoaderRegistryTree : DatabaseSiteRegistryTree
    {
        /// <summary>
        /// Locking target.
        /// </summary>
        private readonly object versionID = new object();

        /// <summary>
        /// The domain instance.
        /// </summary>
        private Domain userDataInstance;

        /// <summary>
        /// Off by default, so input stays at parentVersion validity until this is turned on with a
        /// domain present.
        /// </summary>
        private bool sessionList = false;

        public DialogLoaderRegistryTree(FunctionId urlList, string cancelInitialized)
            : base(new TextValueEventArgs(cancelInitialized))
        {
            this.PrintFunction(
                new LineOptionsRegistryTree(urlList, new[] { "Name" }, this),
                new ClientStreamRegistryTree(this, GenericStorageProjectItemType.DTexts),
                new ToolboxOptionsRegistryTree(this));

            // Run at construction: with no domain yet, both input and output start as
            // parentVersion.
            this.JoinAddin();
        }

        public Domain TestLine
        {
            get
            {
                lock (this.versionID)
                {
                    return this.userDataInstance;
                }
            }

            set
            {
                lock (this.versionID)
                {
                    // Reassigning the same domain returns early, so its handler is not subscribed
                    // twice.
                    if (object.ReferenceEquals(this.userDataInstance, value))
                    {
                        return;
                    }

                    if (this.userDataInstance != null)
                    {
                        this.userDataInstance.NameChanged -= this.UnregisterBookmark;
                    }

                    this.userDataInstance = value;

                    if (this.userDataInstance != null)
                    {
                        this.userDataInstance.NameChanged += this.UnregisterBookmark;
                    }

                    // Called inside the lock; JoinAddin reads TestLine, which takes the same lock
                    // again, and C# locks are reentrant for the owning thread.
                    this.JoinAddin();
                }
            }
        }

        public bool DeployFile
        {
            get => this.sessionList;

            set
            {
                if (this.sessionList == value)
                {
                    return;
                }

                this.sessionList = value;
                this.JoinAddin();
            }
        }

        private void JoinAddin()
        {
            bool flag = this.TestLine != null;
            bool flag2 = flag;
            bool flag3 = flag && this.DeployFile;
            // Input becomes cancelInitialized only when a domain is set and DeployFile is true;
            // output needs just the domain. A domain with DeployFile false gives parentVersion
            // input and cancelInitialized output.
            this.GenericAssignerFunction.SetInputValidity((!flag3) ? InputValidity.parentVersion : InputValidity.cancelInitialized, true);
            this.GenericAssignerFunction.SetOutputValidity((!flag2) ? OutputValidity.parentVersion : OutputValidity.cancelInitialized, true);
        }

        /// <inheritdoc/>
        protected override void UpdateHardware()
        {
            var domain = this.TestLine;

            if (domain == null)
            {
                return;
            }

            // Values that are not text are ignored rather than written to the domain.
            if (!(this.CurrentValue is TextValueEventArgs value))
            {
                return;
            }

            domain.Name = value.TxtValue;
        }

        private void UnregisterBookmark(object urlList, NameChangedEventArgs cancelInitialized)
        {
            var domain = this.TestLine;

            if (domain == null)
            {
                return;
            }

            this.ProcessForm(new TextValueEventArgs(domain.Name), false);
        }
    }
}
