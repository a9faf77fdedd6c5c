/*
 * Picks a ClientConverter builder for each Parameter by the parameter's exact runtime type. The
 * composition container supplies every exported BuilderStream, and one shared instance of this
 * class indexes them by their RebuildNode type. OrderDisk looks a builder up and asks it for a
 * converter for a given FunctionId. RebuildStore does the same for a whole set of parameters,
 * taking each FunctionId from a NodeResolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class BuilderTree
    {
        #region Fields


        private readonly Dictionary<Type, BuilderStream> typeToFunctionBuilders;


        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public BuilderTree
            ([ImportMany] IEnumerable<BuilderStream> functionBuilders)
        {
            // ToDictionary throws ArgumentException if two imported builders report the same
            // RebuildNode, so construction fails rather than letting one builder silently win.
            typeToFunctionBuilders =
                        functionBuilders.ToDictionary(b => b.RebuildNode, b => b);
        }

        #endregion Constructors

        #region Methods


        public ClientConverter OrderDisk(Parameter memberName,
                                                FunctionId sessionId)
        {
            BuilderStream builder;
            // The lookup uses GetType() with no walk up the hierarchy, so a subclass of a
            // registered parameter type finds no builder and gets null.
            if (!typeToFunctionBuilders.TryGetValue(memberName.GetType(), out builder))
                return null;
            return builder.SearchServer(memberName, sessionId);
        }

        public Dictionary<Parameter, ClientConverter> RebuildStore
                        (IEnumerable<Parameter> memberNames,
                                NodeResolver nodeResolver)
        {
            // A null converter is kept as a value for parameters without a builder; a parameter
            // listed twice makes ToDictionary throw.
            return memberNames.ToDictionary(p => p, p => OrderDisk(p, nodeResolver.RebuildStore(p)));
        }

        #endregion Methods
    }
}
