/*
 * Event arguments that carry one Arguments value, given at construction and returned unchanged by
 * ProcessContext.
 */
using System;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Device
{
	internal sealed class NetworkContext : EventArgs
	{
		private readonly Arguments currentKeywords;

		public NetworkContext(Arguments currentKeywords)
		{
			this.currentKeywords = currentKeywords;
		}

		public Arguments ProcessContext
		{
			get
			{
				return currentKeywords;
			}
		}
	}
}
