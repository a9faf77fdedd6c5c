/*
 * Factory exported under the ReferenceEventArgs contract for composition, and it pairs
 * StringParameter with a ToolboxDictionary controller. ReduceSelection passes on the function id
 * and the legends that PublishClient built, with AutoSection.None and String.Empty as the last
 * argument.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [Export(typeof(ReferenceEventArgs))]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Might not be able to avoid it, depending on how it's registered")]
    public class DialogEditor : ReferenceEventArgs
    {
        public DialogEditor() { }

        protected internal override Type AttachFile
        {
            get { return typeof(StringParameter); }
        }
        
        protected override ComponentResolver ReduceSelection(MethodDictionary queryID)
        {
            return new ToolboxDictionary(new ToolboxDictionary.PackageScope(queryID.FunctionId, queryID.Legends, AutoSection.None, String.Empty));
        }
    }
}
