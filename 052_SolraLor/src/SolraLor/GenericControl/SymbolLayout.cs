/*
 * Builds a boolean control whose value is held in a BoolValueEventArgs. The ConditionOptions
 * constructor gets an assigner from CreateAssigner, a storage model from
 * PcitureInvoker.DeployCommand and a grouping model from CreateGrouping. It passes them to
 * HidePlugin in that order. Any of the three steps can throw on bad configuration before anything
 * is handed over. Reads, writes and change notifications use BoolValue through
 * ReferenceHelper<bool>.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    public class SymbolLayout
        : MenuItemEditor<bool>
    {
        public SymbolLayout(ConditionOptions control)
            : base(control) {}

        public class ConditionOptions
            : DomainContext,
                ReferenceHelper<bool>,
                StoreSerializer
        {
            /// <summary>
            /// Declared const so it can serve both as the default passed to
            /// LineEditor.DeployCommand and as a case label in CreateGrouping.
            /// </summary>
            public const string activeLock = "None";
            private Action<bool> valueChangedHandler;
            
            public ConditionOptions( FunctionId functionId, string[] assignedNames, AutoSection autoSection, bool initialState = false )
                : base(new BoolValueEventArgs(initialState))
            {
                FunctionContext assigner = CreateAssigner(functionId, assignedNames);

                // Throws ArgumentException when the storage mode is Snapshot and autoSection is
                // the default, and NotSupportedException for an unknown mode.
                Directory directory = PcitureInvoker.DeployCommand(this, autoSection);

                ConfigStream factory = CreateGrouping();

                HidePlugin( assigner, directory, factory );
            }

            FunctionContext CreateAssigner(FunctionId valueId, string[] valueNames)
            {
                // ProcessSerializer is used when DatabaseEventArgs.DeployCommand reports true,
                // otherwise QueueScope.
                return DatabaseEventArgs.DeployCommand(this) ?
                    (FunctionContext)new ProcessSerializer(valueId, valueNames, this) : 
                    new QueueScope(valueId, valueNames, this);
            }

            ConfigStream CreateGrouping()
            {
                switch( LineEditor.DeployCommand(this, activeLock) )
                {
                    case activeLock :
                        return new ControlScope(this);
                    // Relative grouping is accepted here, but not by the enum-based controls.
                    case "Relative" :
                        return new QueueConverter(this);
                    case "LinkTo" :
                        return new ProcessToken(this);
                    case "MasterSetsSlaves" :
                        return new FileInfo(this, true, false);
                    default:
                        throw new NotSupportedException("Unsupported or invalid grouping specified");
                }
            }


            #region StoreSerializer

            public ComponentContext FreeEditor
            {
                get{ return this; }
            }

            ComponentResolver StoreSerializer.FreeNetwork {get; set;}

            #endregion

            #region ReferenceHelper

            /// <summary>The current boolean value</summary>
            bool ReferenceHelper<bool>.ListProject{ get{ return base.CleanAspect.BoolValue; } }

            void ReferenceHelper<bool>.SortDatabase( bool queryId )
            {
                base.SortDatabase(new BoolValueEventArgs(queryId), true );
            }
            
            void ReferenceHelper<bool>.AllocateLine( Action<bool> valueChanged ) { valueChangedHandler = valueChanged; }

            #endregion

            protected override void UpdateHardware()
            {
                // The local copy keeps the check and the call on one delegate.
                Action<bool> handler = valueChangedHandler;
                if( handler != null ) handler(base.CleanAspect.BoolValue );
            }
        }
    } 
}
