/*
 * Factory exported under the ReferenceEventArgs contract for composition, and it pairs
 * BoolParameter with a SymbolLayout controller. ReduceSelection passes on the function id and the
 * legends that PublishClient built, with AutoSection.None and false as the last argument.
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
    public class DirectoryToken : ReferenceEventArgs
    {
        /// <summary> Creates a new plugin factory. </summary>
        public DirectoryToken() { }

        protected internal override Type AttachFile
        {
            get { return typeof(BoolParameter); }
        }
        
        protected override ComponentResolver ReduceSelection(MethodDictionary queryID)
        {
            return new SymbolLayout(new SymbolLayout.ConditionOptions(queryID.FunctionId,queryID.Legends, AutoSection.None, false));
        }
    }
}
