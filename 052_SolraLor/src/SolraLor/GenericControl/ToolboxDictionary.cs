/*
 * Builds a text control holding a TextValueEventArgs. PackageScope always wires a LineFactory and
 * a ControlScope, with storage chosen by PcitureInvoker.DeployCommand. Unlike the other controls,
 * it reads no grouping setting and has no generator switch. Reads, writes and notifications use
 * OrderEditor.TxtValue via ReferenceHelper<string>.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    public class ToolboxDictionary
        : MenuItemEditor<string>
    {
        public ToolboxDictionary(PackageScope control)
            : base(control) {}

        public class PackageScope
            : ProjectAttribute,
                ReferenceHelper<string>,
                StoreSerializer
        {
            public PackageScope(FunctionId functionId, string[] assignedNames, AutoSection autoSection, string initialValue = "")
                : base(new TextValueEventArgs(initialValue))
            {
                // Storage selection can throw before HidePlugin runs: ArgumentException for
                // Snapshot with a default autoSection, NotSupportedException for an unknown mode.
                HidePlugin(
                    new LineFactory(functionId, assignedNames, this), 
                    PcitureInvoker.DeployCommand(this, autoSection),
                    new ControlScope(this)
                );
            }


            #region StoreSerializer

            public ComponentContext FreeEditor
            {
                get{ return this; }
            }

            ComponentResolver StoreSerializer.FreeNetwork { get; set; }

            #endregion

            #region ReferenceHelper

            /// <summary>The current text value</summary>
            string ReferenceHelper<string>.ListProject { get { return OrderEditor.TxtValue; } }

            void ReferenceHelper<string>.SortDatabase( string queryId )
            {
                base.SortDatabase(new TextValueEventArgs(queryId), true );
            }
            
            void ReferenceHelper<string>.AllocateLine( Action<string> valueChanged )
            {
                // Holds a single handler; a later call replaces it.
                valueChangedHandler = valueChanged;
            }

            #endregion

            private Action<string> valueChangedHandler;
            protected override void UpdateHardware()
            {
                // The local copy keeps the check and the call on one delegate.
                Action<string> handler = valueChangedHandler;
                if( handler != null ) handler(OrderEditor.TxtValue);
            }
        }

    }
}
