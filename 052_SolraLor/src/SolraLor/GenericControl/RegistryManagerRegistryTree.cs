using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    using FunctionList = IEnumerable<SolraLor.GenericControl.StreamEditorRegistryTree>;

    /// <summary>
    /// This class is used to locate and import MEF delegator implementations. It is a singleton.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RegistryManagerRegistryTree
    {
        private readonly Dictionary<Type, StreamEditorRegistryTree> delegatorsByType;
        /// <summary>
        /// The selectors are static and built on first use, then shared by every instance.
        /// </summary>
        private static Func<StreamEditorRegistryTree, Type> typeSelector;

        private static Func<StreamEditorRegistryTree, StreamEditorRegistryTree> delegatorSelector;
        private static Func<Parameter, Parameter> parameterSelector;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryManagerRegistryTree" /> class.
        /// </summary>
        /// <param name="delegators">The delegators.</param>
        [ImportingConstructor]
        public RegistryManagerRegistryTree([ImportMany] FunctionList delegators)
        {
            FunctionList list = delegators;
            Func<StreamEditorRegistryTree, Type> keyGetter;
            if ((keyGetter = typeSelector) == null)
            {
                keyGetter = typeSelector = GetParameterType;
            }
            Func<StreamEditorRegistryTree, StreamEditorRegistryTree> elementSelector;
            if ((elementSelector = delegatorSelector) == null)
            {
                elementSelector =delegatorSelector = SelectDelegator;
            }
            // Throws if two delegators report the same parameter type.
            delegatorsByType = list.ToDictionary(keyGetter, elementSelector);
        }

        #region Control StreamEditorRegistryTree methods

        /// <summary>
        /// Uses the delegator for the parameter type to create a function.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="functionId">The functionId.</param>
        /// <returns>Function that was created, or null if no delegator handles the parameter type.</returns>
        public MenuItemDictionaryRegistryTree UnregisterEditor(Parameter parameter, FunctionId functionId)
        {
            StreamEditorRegistryTree delegateClass;
            // The match is on the exact runtime type, so a parameter whose type derives from a
            // handled type finds no delegator.
            if (!delegatorsByType.TryGetValue(parameter.GetType(), out delegateClass)) return null;

            return delegateClass.TestStream(parameter, functionId);
        }

        /// <summary>
        /// Sets up the function and function id for each 
        /// parameter that has a delegator.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="idFactory">The function id factory.</param>
        /// <returns>The functions by parameter.</returns>
        public Dictionary<Parameter, MenuItemDictionaryRegistryTree> InsertPane(IEnumerable<Parameter> parameters, ProjectProviderRegistryTree idFactory)
        {
            var builder = new BuilderScopeRegistryTree();
            builder.idFactory = idFactory;
            builder.registry = this;
            IEnumerable<Parameter> source = parameters;
            Func<Parameter, Parameter> keySelector;
            if ((keySelector = parameterSelector) == null)
            {
                keySelector = parameterSelector = SelectParameter;
            }
            // Throws on duplicate parameters. Those without a delegator map to null.
            return source.ToDictionary(keySelector, new Func<Parameter, MenuItemDictionaryRegistryTree>(builder.DetachBookmark));
        }

        private sealed class BuilderScopeRegistryTree
        {
            public RegistryManagerRegistryTree registry;
            public ProjectProviderRegistryTree idFactory;
            public MenuItemDictionaryRegistryTree DetachBookmark(Parameter parameter)
            {
                // Unlike ProcessRegistryTree.InsertPane, this never reuses stored functions.
                return registry.UnregisterEditor(parameter, idFactory.InsertPane(parameter));
            }
        }

        private static Type GetParameterType(StreamEditorRegistryTree delegator)
        {
            return delegator.ControlledParameterType;
        }

        private static StreamEditorRegistryTree SelectDelegator(StreamEditorRegistryTree delegator)
        {
            return delegator;
        }
        private static Parameter SelectParameter(Parameter parameter)
        {
            return parameter;
        }
        #endregion Control Function methods
    }
}
