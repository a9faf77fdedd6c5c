/*
 * Maps each channel type to a fixed lowercase name and back through one static table, searched
 * linearly in both directions; an unknown name yields ChannelType.None and an unknown type yields
 * an empty string.
 */
namespace DanteFacade.ConMon
{
	public class NamedChannelType
	{
		private NamedChannelType(ChannelType id, string name)
		{
			m_id = id;
			m_name = name;
		}

		public ChannelType Id
		{
			get { return m_id; }
		}

		public string Name
		{
			get { return m_name; }
		}

		/// <summary>
		/// Matching uses ordinal, case-sensitive string equality, so "Control" returns None while
		/// "control" returns Control.
		/// </summary>
		public static ChannelType GetChannelType(string name)
		{
			foreach (var ct in Instances)
			{
				if (ct.m_name == name)
				{
					return ct.m_id;
				}
			}
			return ChannelType.None;
		}

		public static string GetName(ChannelType id)
		{
			foreach (var ct in Instances)
			{
				if (ct.m_id == id)
				{
					return ct.m_name;
				}
			}
			return string.Empty;
		}

		private ChannelType m_id;
		private string m_name;

		/// <summary>
		/// Each type and each name appears once here, so either lookup finds at most one entry.
		/// </summary>
		private static readonly NamedChannelType[] Instances = new NamedChannelType[]
		{
			new NamedChannelType(ChannelType.Control, "control"),
			new NamedChannelType(ChannelType.Metering, "metering"),
			new NamedChannelType(ChannelType.Status, "status"),
			new NamedChannelType(ChannelType.Broadcast, "broadcast"),
			new NamedChannelType(ChannelType.Local, "local"),
			new NamedChannelType(ChannelType.Serial, "serial"),
			new NamedChannelType(ChannelType.KeepAlive, "keepalive"),
			new NamedChannelType(ChannelType.VendorBroadcast, "vbroadcast"),
			new NamedChannelType(ChannelType.Monitoring, "monitoring")
		};
	}
}
