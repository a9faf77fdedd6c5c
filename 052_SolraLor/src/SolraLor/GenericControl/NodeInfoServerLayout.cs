/*
 * Base for integer value panes. The constructor wraps the initial value in RealValueEventArgs and
 * passes the two bounds, plus two NaN values, to ActivityProvider. Reads return AttachToolbox,
 * writes go through DisposeContext, and a single registered callback receives changes from
 * UpdateHardware.
 */
using System.ComponentModel.Composition;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Abstract class for numeric up/down based control panels (i.e. Trim & Pan)
    /// </summary>
    public abstract class NodeInfoServerLayout : ActivityProvider, BuilderManagerServerLayout<int>, ServerEventArgsServerLayout
    {
        #region Construction

        protected NodeInfoServerLayout(int nextPropStore, int syncObjectCache, int activeManager)
            : base(new RealValueEventArgs(nextPropStore), syncObjectCache, activeManager, double.NaN, double.NaN)
        {
        }

        #endregion

        #region ValueControlPaneBase Members

        IconDesigner ServerEventArgsServerLayout.DeployPane { get { return this; } }

        TemplateServerLayout ServerEventArgsServerLayout.UpdateMenu { get; set; }

        int BuilderManagerServerLayout<int>.SelectAddin { get { return AttachToolbox; } }


        public virtual void DisposeContext(int nextPropStore)
        {
            // The enum, string and double panes pass true as the second argument; this one passes
            // false.
            base.DisposeContext(new RealValueEventArgs(nextPropStore), false);
        }

        public virtual void EditRegistry(System.Action<int> nextPropStore)
        {
            // Each call replaces the previous callback, so at most one is notified.
            syncObjectHandle = nextPropStore;
            }

        protected override void UpdateHardware()
        {
            // The local copy keeps the null check and the call on the same delegate.
            var changingHandle = syncObjectHandle;
            if (changingHandle != null)
            {
                changingHandle(AttachToolbox);
            }
        }

        #endregion

        private System.Action<int> syncObjectHandle;
    }
}
