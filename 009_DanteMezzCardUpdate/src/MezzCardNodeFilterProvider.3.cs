/*
 * Provides one node filter that accepts a network node only when it is a Device whose model id
 * appears in MezzCardModels.Ids.
 */
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;
using System;
using System.Linq;

namespace DanteMezzCard.Update
{
    
    internal sealed class MezzCardNodeFilterProvider : IProvidesNodeFilters
    {
        public MezzCardNodeFilterProvider()
        {
        }

        public NodeFilter[] Filters
        {
            get { return new NodeFilter[] { new NodeFilter(IsMezzCard) }; }
        }
        private bool IsMezzCard(NetworkNode node)
        {
            Device device = node as Device; 
            // Nodes that are not a Device, or that have no model id, give null here and are
            // rejected.
            Id64 modelId = device != null ? device.ModelId : null; 
            return modelId != null && MezzCardModels.Ids.Any(id => id.Equals(modelId));
        }
    }
}
