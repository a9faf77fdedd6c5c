/*
 * Shared composition part that builds a component resolver for a parameter by picking the imported
 * factory registered for the parameter's runtime type. SortPlugin applies this to a whole set of
 * parameters, taking the ids from a ConditionLoader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class MethodDesigner
    {
        readonly Dictionary<Type, ReferenceEventArgs> factoriesByType;

        [ImportingConstructor]
        public MethodDesigner([ImportMany] IEnumerable<ReferenceEventArgs> factories)
        {
            // ToDictionary throws if two imported factories report the same AttachFile type.
            factoriesByType = factories.ToDictionary(factory => factory.AttachFile, factory => factory);
        }

        public ComponentResolver BatchBuildTemplate(Parameter parameter, FunctionId id)
        {
            ReferenceEventArgs fi;

            // Matches the exact runtime type only, so a parameter subclass without its own factory
            // gets null.
            return factoriesByType.TryGetValue(parameter.GetType(), out fi) ? fi.PublishClient(parameter, id) : null;
        }

        public Dictionary<Parameter, ComponentResolver> SortPlugin(IEnumerable<Parameter> parameters,
            ConditionLoader loader)
        {
            // Throws on duplicate parameters, because ToDictionary requires unique keys.
            Dictionary<Parameter, ComponentResolver> ick = parameters.ToDictionary(parameter => parameter,
                new NetworkManager {loader = loader, designer = this}.ReduceSelection);

            return ick;
        }

        sealed class NetworkManager
        {
            public MethodDesigner designer;
            public ConditionLoader loader;

            public ComponentResolver ReduceSelection(Parameter parameter)
            {
                return designer.BatchBuildTemplate(parameter, loader.SortPlugin(parameter));
            }
        }
    }
}
