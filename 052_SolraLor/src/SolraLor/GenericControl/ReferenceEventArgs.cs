/*
 * Abstract factory that builds a ComponentResolver for a parameter. A subclass names the parameter
 * type it handles in AttachFile and builds the controller in ReduceSelection. PublishClient
 * derives the legend strings from the parameter name and hands them, together with the function
 * id, to ReduceSelection in a MethodDictionary.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes", Justification = "Factories don't need to be exported if they're internal")]
    [SuppressMessage("Microsoft.Design", "CA1013:OverloadOperatorEqualsOnOverloadingAddAndSubtract", Justification = "There's no reason")]
    public abstract class ReferenceEventArgs
    {
        /// <summary> Creates a new, empty plugin. </summary>
        /// <returns> A new, empty plugin. </returns>
        protected abstract ComponentResolver ReduceSelection(MethodDictionary queryID);

        /// <summary>
        /// Length limit for the last segment of the name. Longer segments get a second legend from
        /// UncheckRegistry, which also receives this value.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1028", Justification="XmlSerializer can't handle unsigned numerics")]
        public const int queryID = 4;

        /// <summary> Type that can be attached to the plugin created by this factory. </summary>
        protected internal abstract Type AttachFile { get; }

        protected ReferenceEventArgs() { }

        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        internal ComponentResolver PublishClient(Parameter queryID, FunctionId activeFont)
        {
            var name = queryID.Name;

            // Only use last node in name
            var lastDot = name.LastIndexOfAny(new[] { '.' });
            string lastNode;
            // A name with no dot, or one that ends in a dot, is kept whole. For example,
            // "a.b.Gain" gives "Gain".
            if (lastDot == -1 || lastDot == name.Length - 1)
                lastNode = name;
            else
                lastNode = name.Substring(lastDot + 1);

            // Also add abbreviation
            string[] legends;
            // Example: "Frequency" (9 characters) gets two legends, with the UncheckRegistry
            // result first, while "Gain" (4 characters) gets only itself.
            if (lastNode.Length > ReferenceEventArgs.queryID)
                legends = new[] { Utils.SymbolProviderAspectToken.UncheckRegistry(lastNode, Utils.WindowDesignerAspectToken.Doctype, ReferenceEventArgs.queryID), lastNode };
            else
                legends = new[] { lastNode };

            var dictionary = new MethodDictionary
                {
                    FunctionId = activeFont,
                    Legends = legends,
                };

            // The subclass hook builds the controller, which is returned unchanged.
            var resolver = ReduceSelection(dictionary);
            
            return resolver;
        }

        /// <summary>
        /// Carries the function id and the legends from PublishClient to ReduceSelection.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="I don't know why this is getting hit")]
        protected class MethodDictionary
        {
            public FunctionId FunctionId { get; set; }
            public string[] Legends { get; set; }
        }
    }
}
