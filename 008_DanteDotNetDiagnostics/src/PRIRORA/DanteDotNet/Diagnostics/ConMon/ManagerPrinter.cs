/*
 * Formats a ConMon manager client's version, network limit and interface list into one console
 * message. The interface table is added only when both the available and configured lists are
 * non-null. Each available interface gets a usage column derived from its position in the
 * configured list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.ConMon;

namespace PRIRORA.DanteDotNet.Diagnostics.ConMon
{
	public static class ManagerPrinter
	{
		#region ConMon Manager

		public static void PrintManager(ConMonManagerClient managerClient)
		{
			var usageSelector = new InterfaceUsageSelector();
			var stringBuilder = new StringBuilder($"Dante ConMon Manager (CMM) {managerClient.ManagerVersion} (max networks: {managerClient.MaxDanteNetworks})").AppendLine();
			List<ManagerInterface> availableInterfaces = managerClient.AvailableInterfaces;
			usageSelector.ConfiguredInterfaces = managerClient.ConfiguredInterfaces;
			if (availableInterfaces != null && usageSelector.ConfiguredInterfaces != null)
			{
				stringBuilder.AppendLine("Network interfaces:")
					.Append(new Tabulator<ManagerInterface>
				(
				new ColumnDefinition<ManagerInterface>("interface name", select: mi => mi.Name),
				new ColumnDefinition<ManagerInterface>("index", select: mi => mi.Index),
				new ColumnDefinition<ManagerInterface>("usage", select: usageSelector.SelectUsage)
				).Tabulate(availableInterfaces));
			}

			Console.WriteLine(stringBuilder);
		}
		#endregion

		#region Internal

		/// <summary>
		/// Holds the configured list so the usage column's select delegate can reach it; Tabulate
		/// reads it while building rows, so it must be set before Tabulate runs.
		/// </summary>
		private sealed class InterfaceUsageSelector
		{
			#region Public

			public List<ManagerInterface> ConfiguredInterfaces;

			public object SelectUsage(ManagerInterface mi)
			{
				// Position decides the role. With configured [eth1, eth0], eth1 shows Primary and
				// eth0 Secondary. An available interface absent from the list (index -1), or at
				// index 2 or later, gets null.
				switch (ConfiguredInterfaces.IndexOf(mi))
				{
					case 0: return NetworkId.Primary;
					case 1: return NetworkId.Secondary;
				}

				return null;
			}
			#endregion
		}
		#endregion
	}
}
