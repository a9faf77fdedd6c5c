using System.Collections.Generic;
using System.Net;

namespace DanteFacade.ConMon
{
	/// <summary>
	/// The addresses of an endpoint on each Dante network (primary, secondary); bit n of the mask
	/// is set when the endpoint is reachable on network n.
	/// </summary>
	public unsafe class MultiNetworkEndpoint
	{
		internal MultiNetworkEndpoint(conmon_endpoint_addresses_t* addresses)
		{
			Mask = addresses->mask;
			var endpoints = new List<IPEndPoint>();
			for (int i = 0; i < 2; i++)
			{
				if ((Mask & (1 << i)) != 0)
				{
					endpoints.Add(new IPEndPoint(new IPAddress(addresses->hosts[i]), addresses->ports[i]));
				}
			}
			Addresses = endpoints.ToArray();
		}

		public ushort Mask { get; }

		public IPEndPoint[] Addresses { get; }
	}
}
