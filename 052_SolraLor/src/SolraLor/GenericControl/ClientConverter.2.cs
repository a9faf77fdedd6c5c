/*
 * Builds an enum-style control for a struct type T whose value model is assembled from three
 * configurable parts. BuilderSerializer picks a generator model from DatabaseEventArgs, a storage
 * model from the IconEditor setting and a grouping model from the LineEditor setting. It then
 * passes all three to HidePlugin in that order. Reads, writes and change notifications go through
 * ReferenceHelper<T> using ToggleLine.EnumValue.
 */
using System;

using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    public class ClientConverter<T> : MenuItemEditor<T>
        where T : struct
    {
        public ClientConverter(BuilderSerializer control)
            : base(control) {}

        public class BuilderSerializer
            : BitmapCollection<T>,
                ReferenceHelper<T>,
                StoreSerializer
        {
            public BuilderSerializer(FunctionId functionId, string[] assignedNames, AutoSection autoSection, EnumValueEventArgs<T> initialValue)
                : base(initialValue)
            {
                
                // ProcessFactory is used when DatabaseEventArgs.DeployCommand reports true for
                // this control, otherwise a plain ActionProvider. Both receive the same id, names
                // and DisplayAs.Control.
                ActionProvider<T> generatorModel = DatabaseEventArgs.DeployCommand(this) ? 
                        (ActionProvider<T>)new ProcessFactory<T>(functionId, assignedNames, this, DisplayAs.Control) : new ActionProvider<T>(functionId, assignedNames, this, DisplayAs.Control);
                
                Directory assignerModel;
                
                // Storage mode falls back to "None" when unset. An unknown mode is reported as an
                // error before any model is wired.
                switch( IconEditor.DeployCommand(this, "None") )
                {
                    case "None" :
                        assignerModel = new StoreContext(this);
                        break;
                    case "Console" :
                        assignerModel = new FunctionService(this);
                        break;
                    case "Snapshot" :
                        // Snapshot is the only storage mode that uses autoSection.
                        assignerModel = new SnapshotStorageGenericStorage(this, autoSection);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown storage type configured for control.");
                }

                ConfigStream gainModeModel;

                // Grouping mode also falls back to "None"; any value other than the three listed
                // is reported as an error, like an unknown storage mode.
                switch( LineEditor.DeployCommand( this, "None" ) )
                {
                    case "None" :
                        gainModeModel = new ControlScope(this);
                        break;
                    case "MasterSetsSlaves" :
                        gainModeModel = new FileInfo(this, true, false);
                        break;
                    case "LinkTo" :
                        gainModeModel = new ProcessToken(this);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown grouping type configured for control.");
                }
    
                // The models are handed over in the order generator, storage, grouping. All three
                // exist at this point because each switch either assigned its variable or threw.
                HidePlugin(generatorModel, assignerModel, gainModeModel);
            }

            

            #region StoreSerializer

            public ComponentContext FreeEditor
            {
                get{ return this; }
            }

            ComponentResolver StoreSerializer.FreeNetwork { get; set; }

            #endregion

            #region ReferenceHelper

            T ReferenceHelper<T>.ListProject { get { return ToggleLine.EnumValue; } }

            void ReferenceHelper<T>.SortDatabase( T queryId )
            {
                // Wraps the raw T in EnumValueEventArgs<T> before it is handed to the base.
                base.SortDatabase(new EnumValueEventArgs<T>(queryId), true );
            }

            void ReferenceHelper<T>.AllocateLine( Action<T> valueChanged )
            {
                // Stores a single handler; a later call replaces it.
                valueChangedHandler = valueChanged;
            }

            #endregion

            private Action<T> valueChangedHandler;
            protected override void UpdateHardware()
            {
                // Copying the handler to a local keeps the check and the call on the same
                // delegate; the handler then receives ToggleLine.EnumValue.
                Action<T> handler = valueChangedHandler;
                if( handler != null ) handler(ToggleLine.EnumValue);
            }
        }

    }

}
