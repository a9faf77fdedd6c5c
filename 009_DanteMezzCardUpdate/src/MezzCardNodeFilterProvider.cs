/*
 * Supplies one node filter that keeps only network devices whose model id matches a mezzanine card
 * id.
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

		/// <inheritdoc />
		public NodeFilter[] Filters
		{
			get
			{
				return new NodeFilter[]
				{
					new NodeFilter(new Predicate<NetworkNode>(IsMezzCard))
				};
			}
		}

		private bool IsMezzCard(NetworkNode node)
		{
			// Nodes that are not devices, and devices without a model id, yield null and are
			// rejected.
			Id64 modelId = node is Device ? ((Device)node).ModelId : null;
			// Both ids are cast to ByteArrayId before Equals, so the comparison uses that type's
			// equality.
			return modelId != null && MezzCardModels.ModelIds.Any(id => ((ByteArrayId)id).Equals((ByteArrayId)modelId));
		}
	}
}
