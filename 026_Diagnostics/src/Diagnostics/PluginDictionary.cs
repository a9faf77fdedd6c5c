/*
 * Holds one snapshot: the time it was taken and the ControlService buffer filled before then,
 * which only the constructor sets.
 */
using System;

namespace Diagnostics {
	internal class PluginDictionary
	{
		// Constructors
		public PluginDictionary(DateTime c_Creation, ControlService c_Buffer) {
			MethodCalls = c_Buffer;
			m_Creation = c_Creation;
		}


		// Member variables
		public readonly DateTime m_Creation;
		private ControlService m_Buffer;


		// Properties
		public ControlService MethodCalls
		{
			get { return m_Buffer; }
			private set { m_Buffer = value; }
		}
	}
}
