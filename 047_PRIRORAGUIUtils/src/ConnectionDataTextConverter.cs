/*
 * Produces the status text shown for a client or server connection. Clients always get their
 * status description. Servers get their description only while connected or while discovery is
 * unacknowledged with no connection; every other server state reads "Offline". Other non-null
 * values are traced as errors and shown through ToString, and null is shown as "Unknown".
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class ConnectionDataTextConverter : IValueConverter
	{
		public static ConnectionDataTextConverter Instance
		{
			get { return s_instance; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The client type is tested first, so an object that is both kinds would be described
			// as a client.
			var client = value as ClientConnectionData;
			if (client != null)
			{
				return ClientConnectionDataHelper.ClientStatusDescription(client.ClientStatus);
			}

			var server = value as ServerConnectionData;
			if (server != null)
			{
				var offline = "Offline";
				var description = ServerConnectionDataHelper.ServerStatusDescription(server.ServerStatus);
				// An unacknowledged server with no connection keeps its own description whatever
				// its ServerStatus, so the user sees why it is not connected rather than a bare
				// "Offline".
				if (server.DiscoveryStatus == ServerDiscoveryStatus.UnacknowledgedNoConnection)
				{
					return description;
				}

				// Only the three connected states pass their description through; every other
				// status falls to "Offline".
				switch (server.ServerStatus)
				{
					case ServerConnectionStatus.Connected:
					case  ServerConnectionStatus.ConnectedWithHighLatency:
					case  ServerConnectionStatus.ConnectedWithWarnings:
						return description;

					default:
					break;
				}

				return offline;
			}

			// An unexpected non-null value is still shown via ToString, so the UI shows something
			// while the error is logged.
			if (value != null)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ConnectionDataTextConverter: Convert failed for {0}", value.ToString());
				return value.ToString();
			}

			// Null input is not traced; it simply reads "Unknown".
			return "Unknown";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ConnectionDataTextConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}

		public ConnectionDataTextConverter()
		{
		}

		private static readonly ConnectionDataTextConverter s_instance = new ConnectionDataTextConverter();
	}
}
