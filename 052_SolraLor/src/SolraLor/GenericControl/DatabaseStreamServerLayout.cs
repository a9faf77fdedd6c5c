/*
 * Shared MEF export that indexes all imported StoreLayoutServerLayout providers by the parameter
 * type each reports in LoadPage. It builds a wrapper by looking up the provider for a parameter's
 * runtime type.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Parameters;

using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DatabaseStreamServerLayout
    {
        private readonly Dictionary<System.Type, StoreLayoutServerLayout> providers;

        [ImportingConstructor]
        public DatabaseStreamServerLayout([ImportMany] IEnumerable<StoreLayoutServerLayout> nextPropStore)
        {
            // ToDictionary throws ArgumentException if two providers report the same type.
            providers = nextPropStore.ToDictionary(x => x.LoadPage, x => x);
        }

        public TemplateServerLayout PrintStub(Parameter nextPropStore, FunctionId syncObjectCache)
        {
            // Lookup is by exact runtime type, so a subclass of a handled type finds no provider
            // and gets null.
            if (!providers.TryGetValue(nextPropStore.GetType(), out StoreLayoutServerLayout provider))
            {
                return null;
            }

            return provider.DeployIcon(nextPropStore, syncObjectCache);
        }

        public Dictionary<Parameter, TemplateServerLayout> DisconnectAspect(IEnumerable<Parameter> nextPropStore,
            DockingPaneServiceServerLayout syncObjectCache)
        {
            // Every parameter gets a key, even when its wrapper is null; a repeated parameter
            // makes ToDictionary throw.
            return
                nextPropStore.ToDictionary(x => x,
                    parameter => this.PrintStub(parameter, syncObjectCache.DisconnectAspect(parameter)));
        }
    }
}
