/*
 * Builds boolean assigner panes whose stored value is a struct of type syncObjectCache. The outer
 * class only passes an ImageServerLayout pane to MethodServerLayout<bool>. The pane's constructor
 * picks a converter, a storage and a grouping pane, then hands all three to ReduceDatabase.
 * Subclasses supply ListDialog and SaveAction, the two directions of the mapping between the
 * stored value and bool, and every bool read, write and change callback goes through them.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using SolraLor;
using SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A Process Assigner function parameterized by the production type
    /// </summary>
    /// <typeparam name="syncObjectCache"></typeparam>
    public abstract class ClientConverterServerLayout<syncObjectCache> : MethodServerLayout<bool> where syncObjectCache : struct
    {
        protected ClientConverterServerLayout(ImageServerLayout nextPropStore)
            : base(nextPropStore)
        {
        }

        /// <summary>
        /// Base Enum Assigner function
        /// </summary>
        public abstract class ImageServerLayout : FormHelper<syncObjectCache>, BuilderManagerServerLayout<bool>, ServerEventArgsServerLayout
        {
            protected ImageServerLayout(FunctionId nextPropStore, 
                                        string[] d, 
                                        AutoSection activeManager, 
                                        EnumValueEventArgs<syncObjectCache> wrapperDisposed)
                : base(wrapperDisposed)
            {
                ControlConverter<syncObjectCache> control;
                // A MenuService replaces the plain ControlConverter when LineToken.EnablePane
                // reports true for this pane; both get the same id, names and ScalableEnum
                // display.
                if (LineToken.EnablePane(this))
                {
                    control = new MenuService<syncObjectCache>(nextPropStore, d, this, DisplayAs.ScalableEnum);
                }
                else
                {
                    control = new ControlConverter<syncObjectCache>(nextPropStore, d, this, DisplayAs.ScalableEnum);
                }

                NodeSet storage;
                // The returned string picks the storage: "None" gives a StubStack, "Console" a
                // RegistryEventArgs, and "Snapshot" a SnapshotStorageGenericStorage built with
                // activeManager.
                switch (MenuList.EnablePane(this, "None"))
                {
                    case "None": 
                        storage = new StubStack(this);
                        break;

                    case "Console":
                        storage = new RegistryEventArgs(this);
                        break;

                    case "Snapshot": 
                        storage = new SnapshotStorageGenericStorage(this, activeManager);
                        break;

                    // An unknown storage name fails construction, as in the built twin.
                    default: throw new NotSupportedException("Unsupported or invalid storage specified");
                }

                PcitureDesigner pane;
                // The grouping string picks the pane: "None" gives a DeploymentScope,
                // "MasterSetsSlaves" a ProjectOptions with flags true and false, and "LinkTo" a
                // PathProvider; any other name throws NotSupportedException.
                switch (EditorProvider.EnablePane(this, "None"))
                {
                    case "None": 
                        pane = new DeploymentScope(this);
                        break;

                    case "MasterSetsSlaves": 
                        pane = new ProjectOptions(this, true, false);
                        break;

                    case "LinkTo": 
                        pane = new PathProvider(this);
                        break;

                    default: throw new NotSupportedException("Unsupported or invalid grouping specified");
                }

                this.ReduceDatabase(control, storage, pane);
            }

            #region ValueControlPaneBase Members

            public IconDesigner DeployPane { get { return this; } }

            TemplateServerLayout ServerEventArgsServerLayout.UpdateMenu { get; set; }

            /// <summary>
            /// Reads go through ListDialog, so the bool reported is whatever the subclass maps the
            /// current enum value to.
            /// </summary>
            bool BuilderManagerServerLayout<bool>.SelectAddin { get { return ListDialog(LoadProcess.EnumValue); } }

            void BuilderManagerServerLayout<bool>.DisposeContext(bool nextPropStore)
            {
                // Writes run the other way: SaveAction turns the bool into a syncObjectCache
                // value, which is wrapped in EnumValueEventArgs before it reaches the base
                // DisposeContext.
                DisposeContext(new EnumValueEventArgs<syncObjectCache>(SaveAction(nextPropStore)), true);
            }

            void BuilderManagerServerLayout<bool>.EditRegistry(System.Action<bool> nextPropStore)
            {
                // Only one callback is held: a later call replaces the earlier one, and null stops
                // notifications.
                syncObjectHandle = nextPropStore;
            }

            protected override void UpdateHardware()
            {
                // Copying the field to a local keeps the null check and the call on the same
                // delegate, even if EditRegistry replaces it in between.
                var changingHandle = syncObjectHandle;
                if (changingHandle != null)
                {
                    changingHandle(ListDialog(LoadProcess.EnumValue));
                }
            }

            #endregion

            private System.Action<bool> syncObjectHandle;


            protected abstract bool ListDialog(syncObjectCache nextPropStore);


            protected abstract syncObjectCache SaveAction(bool nextPropStore);
        }
    }
}
