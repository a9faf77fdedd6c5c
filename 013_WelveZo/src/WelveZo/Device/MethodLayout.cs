/*
 * Turns buffering requests from any number of imported requesters into one start or stop of
 * transmit buffering on every registered device. Each requester's RequestedStateChanged event
 * reaches ListGroup, which keeps the set of requesters currently asking. Only when that set goes
 * from empty to non-empty, or back, does it call StartBuffering or StopBuffering on each device,
 * with this object as the single requester.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Device.TxBuffering;
using PRIRORA.UtilsLib.Platform.Composition;

namespace WelveZo.Device
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IServerBootstrapComponent))]
	internal sealed class MethodLayout : ServerBootstrapComponent
	{
		private readonly HashSet<IRequestsGlobalPriroraConMonTxBuffering> activeUserData = new HashSet<IRequestsGlobalPriroraConMonTxBuffering>();

		[ImportingConstructor]
		private MethodLayout([ImportMany] IEnumerable<IRequestsGlobalPriroraConMonTxBuffering> currentKeywords)
		{
			foreach (IRequestsGlobalPriroraConMonTxBuffering globalPriroraConMonBufferingRequestor in currentKeywords)
			{
				globalPriroraConMonBufferingRequestor.RequestedStateChanged += CloseServer;
			}
		}

		private Action<IxsaRio> AddEmulator(bool currentKeywords)
		{
			if (currentKeywords)
			{
				return ToggleConfig;
			}
			return DisposeOptions;
		}

		private void ListGroup(IRequestsGlobalPriroraConMonTxBuffering currentKeywords)
		{
			lock (activeUserData)
			{
				bool anyRequestPreviously = activeUserData.Count != 0;
				if (currentKeywords.RequestedState)
				{
					// A repeated request from a requester already in the set returns here, so
					// devices are not touched.
					if (!activeUserData.Add(currentKeywords))
					{
						return;
					}
				}
				else
				{
					if (!activeUserData.Remove(currentKeywords))
					{
						return;
					}
				}

				bool anyRequestNow = activeUserData.Count != 0;
				// A second requester joining, or one of several leaving, changes nothing on the
				// devices; for example, a count going from 1 to 2 leaves both flags true.
				if (anyRequestPreviously == anyRequestNow)
				{
					return;
				}

				Action<IxsaRio> action = AddEmulator(anyRequestNow);
				foreach (IxsaRio device in DeviceRegistry.Instance.AllDevices)
				{
					action(device);
				}
			}
		}

		private void CloseServer(object currentKeywords, EventArgs activeUserData)
		{
			ListGroup((IRequestsGlobalPriroraConMonTxBuffering)currentKeywords);
		}

		private void ToggleConfig(IxsaRio currentKeywords)
		{
			currentKeywords.TxBuffer.StartBuffering(this);
		}

		private void DisposeOptions(IxsaRio currentKeywords)
		{
			currentKeywords.TxBuffer.StopBuffering(this);
		}
	}
}
