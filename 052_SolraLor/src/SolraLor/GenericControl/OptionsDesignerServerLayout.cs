/*
 * Holds a text-valued pane, ProcessTokenServerLayout, inside MethodServerLayout<string>. The pane
 * reports its value as BatchBuildAssistant.TxtValue and accepts writes wrapped in
 * TextValueEventArgs. It calls one registered callback from UpdateHardware.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Container for an string function
    /// </summary>
    public class OptionsDesignerServerLayout : MethodServerLayout<string>
    {
        #region Construction

        public OptionsDesignerServerLayout(ProcessTokenServerLayout nextPropStore)
            : base(nextPropStore)
        {
        }

        #endregion

        #region ListControl Class

        public class ProcessTokenServerLayout : Plugin, BuilderManagerServerLayout<string>, ServerEventArgsServerLayout
        {
            public ProcessTokenServerLayout(FunctionId nextPropStore, string[] syncObjectCache, AutoSection activeManager, string wrapperDisposed = "")
                : base(new TextValueEventArgs(wrapperDisposed))
            {
                // The parts are a DialogList for the id and names, a storage from the EnablePane
                // extension, and a DeploymentScope pane. EnablePane throws ArgumentException for a
                // "Snapshot" storage with AutoSection.None, and NotSupportedException for an
                // unlisted storage name.
                this.ReduceDatabase(new DialogList(nextPropStore, syncObjectCache, this), 
                    this.EnablePane(activeManager), 
                    new DeploymentScope(this));
            }

            #region ValueControlPaneBase Members

            public IconDesigner DeployPane { get { return this; } }

            TemplateServerLayout ServerEventArgsServerLayout.UpdateMenu { get; set; }

            string BuilderManagerServerLayout<string>.SelectAddin { get { return BatchBuildAssistant.TxtValue; } }

            void BuilderManagerServerLayout<string>.DisposeContext(string nextPropStore)
            {
                // The string is wrapped in TextValueEventArgs and passed with true, as the enum
                // and double panes do.
                DisposeContext(new TextValueEventArgs(nextPropStore), true);
            }

            void BuilderManagerServerLayout<string>.EditRegistry(System.Action<string> nextPropStore)
            {
                // Replaces any earlier callback; null turns notification off.
                syncObjectHandle = nextPropStore;
            }

            protected override void UpdateHardware()
            {
                // Read once into a local so the check and the call see the same delegate.
                var changingHandle = syncObjectHandle;
                if (changingHandle != null)
                {
                    changingHandle(BatchBuildAssistant.TxtValue);
                }
            }

            #endregion

            private System.Action<string> syncObjectHandle;
        }

        #endregion
    }
}
