/*
 * Presents a value of struct type T as a boolean control. The stored value is a T inside
 * EnumValueEventArgs<T>, while MenuItemEditor<bool> and ReferenceHelper<bool> see only bool.
 * Subclasses supply the two conversions, DetachBuilder from T to bool and RemoveDomain from bool
 * to T, and every read, write and notification passes through them. The constructor assembles
 * generator, storage and grouping models the same way as ClientConverter<T>.BuilderSerializer, but
 * reports unknown modes with NotSupportedException.
 */
namespace SolraLor.GenericControl
{
    using System;
    using PRIRORA.NetworkTypes;
    using PRIRORA.GenericFunctionLib;
    using GenericFunction;

    public abstract class SymbolContext<T> : MenuItemEditor<bool> where T : struct
    {
        protected SymbolContext(PartitionDesigner control)
            : base(control) {}

        public abstract class PartitionDesigner
            : BitmapCollection<T>,
                ReferenceHelper<bool>,
                StoreSerializer
        {

            protected PartitionDesigner( FunctionId functionId, string[] assignedNames, AutoSection autoSection, EnumValueEventArgs<T> initialValue)
                : base(initialValue)
            {
                // ProcessFactory is used when DatabaseEventArgs.DeployCommand reports true,
                // otherwise a plain ActionProvider.
                ActionProvider<T> generatorModel = DatabaseEventArgs.DeployCommand(this) ?
                        (ActionProvider<T>)new ProcessFactory<T>(functionId, assignedNames, this, DisplayAs.Control) : new ActionProvider<T>(functionId, assignedNames, this, DisplayAs.Control);

                Directory assignerModel;

                // Storage defaults to None; only Snapshot uses autoSection.
                switch (IconEditor.DeployCommand(this, "None"))
                {
                    case "None":
                        assignerModel = new StoreContext(this);
                        break;
                    case "Console":
                        assignerModel = new FunctionService(this);
                        break;
                    case "Snapshot":
                        assignerModel = new SnapshotStorageGenericStorage(this, autoSection);
                        break;
                    default:
                        throw new NotSupportedException("Unsupported or invalid storage specified");
                }

                ConfigStream gainModeModel;

                // Grouping defaults to None; any unlisted value throws before HidePlugin is
                // reached.
                switch (LineEditor.DeployCommand(this, "None"))
                {
                    case "None":
                        gainModeModel = new ControlScope(this);
                        break;
                    case "MasterSetsSlaves":
                        gainModeModel = new FileInfo(this, true, false);
                        break;
                    case "LinkTo":
                        gainModeModel = new ProcessToken(this);
                        break;
                    default:
                        throw new NotSupportedException("Unsupported or invalid grouping specified");
                }

                HidePlugin(generatorModel, assignerModel, gainModeModel);
            }

            /// <summary>
            /// Must agree with RemoveDomain: a bool written through SortDatabase reads back
            /// unchanged only if DetachBuilder(RemoveDomain(b)) equals b.
            /// </summary>
            protected abstract bool DetachBuilder(T valueId);
            protected abstract T RemoveDomain(bool valueId);


            #region StoreSerializer

            public ComponentContext FreeEditor
            {
                get { return this; }
            }

            ComponentResolver StoreSerializer.FreeNetwork { get; set; }

            #endregion

            #region ReferenceHelper

            bool ReferenceHelper<bool>.ListProject { get { return DetachBuilder( ToggleLine.EnumValue ); } }

            void ReferenceHelper<bool>.SortDatabase(bool queryId)
            {
                // Converts the bool to T first, then wraps the result for the base.
                base.SortDatabase(new EnumValueEventArgs<T>( RemoveDomain(queryId) ), true);
            }

            void ReferenceHelper<bool>.AllocateLine(Action<bool> queryId)
            {
                // Holds a single handler; a later call replaces it.
                valueChangedHandler = queryId;
            }

            #endregion

            private Action<bool> valueChangedHandler;
            protected override void UpdateHardware()
            {
                Action<bool> handler = valueChangedHandler;
                // The local copy keeps the check and the call on one delegate; the handler gets
                // the bool derived from the current enum value.
                if (handler != null) handler(DetachBuilder(ToggleLine.EnumValue));
            }
        }
    }
}
