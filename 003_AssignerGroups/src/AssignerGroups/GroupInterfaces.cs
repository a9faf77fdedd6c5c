/*
 * Three internal contracts: an event with two calls, a single call, and two read-only integer
 * properties.
 */
using PRIRORA.NetworkTypes;

namespace AssignerGroups
{
	internal interface ActionDesigner
	{
		event System.EventHandler uriInitialized;
		bool ConnectNode();
		void SelectMenu();
	}

	internal interface DeviceHelper
	{
		void AddWindow();
	}

	internal interface StubStack
	{
		int UnregisterDisk { get; }
		int SearchPath { get; }
	}
}
