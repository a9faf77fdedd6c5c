/*
 * Factory exported under the ReferenceEventArgs contract for composition, and it pairs
 * FloatGainParameter with a PluginContext controller. Unlike its siblings, it passes only the
 * function id and AutoSection.None, so the legends go unused.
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
    public class LineHelper : ReferenceEventArgs
    {
        /// <summary> Creates a new plugin factory. </summary>
        public LineHelper() { }

        protected internal override Type AttachFile
        {
            get { return typeof(FloatGainParameter); }
        }

        protected override ComponentResolver ReduceSelection(MethodDictionary queryID)
        {
            return new PluginContext(queryID.FunctionId, AutoSection.None);
        }
    }
}
