/*
 * Wraps a 16-bit integer pane, SelectionHelperServerLayout, in MethodServerLayout<int>.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using System.ComponentModel.Composition;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Assigner function containing a selection helper 16 bit function
    /// </summary>
    public class ComponentEventArgsServerLayout : MethodServerLayout<int>
    {

        public ComponentEventArgsServerLayout(SelectionHelperServerLayout nextPropStore)
            : base(nextPropStore)
        {
        }


        public sealed class SelectionHelperServerLayout : NodeInfoServerLayout
        {
            public SelectionHelperServerLayout(FunctionId nextPropStore, string[] syncObjectCache, AutoSection activeManager)
                : base(0, int.MinValue, int.MaxValue)
            {
                // The pane starts at 0 with int.MinValue and int.MaxValue as bounds. Its storage
                // comes from the EnablePane extension, so a "Snapshot" storage with
                // AutoSection.None throws ArgumentException. The grouping pane is always a
                // DeploymentScope.
                this.ReduceDatabase(new XmlFileConverter(nextPropStore, DisplayAs.Direct16Bit, syncObjectCache, this),
                    this.EnablePane(activeManager), 
                    new DeploymentScope(this));
            }
        }
    }
}
