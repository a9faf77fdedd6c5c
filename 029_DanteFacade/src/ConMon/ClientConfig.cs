using System;

namespace DanteFacade.ConMon
{
	/// <summary>The native configuration a ConMon client is made from; freed on Dispose.</summary>
	public class ClientConfig : IDisposable
	{
		unsafe conmon_client_config* m_config;

		public unsafe ClientConfig(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
			using (var context = new msclr.interop.marshal_context())
			{
				m_config = NativeMethods.conmon_client_config_new(context.marshal_as(name));
			}
		}

		public string Name { get; }

		/// <summary>The most requests the client may have outstanding; null keeps the native default.</summary>
		public uint? RequestLimit { get; set; }

		internal unsafe conmon_client_config* Config
		{
			get { return m_config; }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual unsafe void Dispose(bool disposing)
		{
			if (m_config != null)
			{
				NativeMethods.conmon_client_config_delete(m_config);
				m_config = null;
			}
		}
	}
}
