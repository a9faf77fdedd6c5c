/*
 * Packs a connectivity mode (high byte) and a connection index (low byte) into one short and
 * unpacks it again. Values can be built from parts, from a mode name or from a packed short.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Represents a consecutive SurfaceConnection number, and its connectivity mode, combining them so they can be packed into a single shorts wide field.
	/// To extract the SurfaceConnection number, use the ConnectionNumber property.
	/// To extract the ConnectivityMode use the ConnectivityMode property.
	/// </summary>
	
	public struct SurfaceId
	{
		/// <summary>
		/// Must stay declared before DefaultInternalIntId, because static fields initialize in
		/// textual order and that short is computed from this value.
		/// </summary>
		public static readonly SurfaceId DefaultInternalId = new SurfaceId(ConnectivityMode.Internal, 1);
		public static readonly short DefaultInternalIntId = (short)DefaultInternalId;
		private readonly byte m_connectivityMode;
		private readonly byte m_connectionIndex;
		/// <summary>
		/// Both parts are truncated to one byte, so an index of 300 is stored as 44.
		/// </summary>
		public SurfaceId(ConnectivityMode connectivityMode, int connectionIndex)
		{
			m_connectivityMode = (byte)connectivityMode;
			m_connectionIndex = (byte)connectionIndex;
		}

		/// <summary>
		/// A mode name that does not parse falls back to DefaultInternalId's mode and index,
		/// ignoring connectionIndex.
		/// </summary>
		public SurfaceId(string connectivityModeString, int connectionIndex)
		{
			if (Enum.TryParse(connectivityModeString, out ConnectivityMode connectivityMode))
			{
				m_connectivityMode = (byte)connectivityMode;
				m_connectionIndex = (byte)connectionIndex;

			}
			else
			{
				m_connectivityMode = (byte)DefaultInternalId.ConnectivityMode;
				m_connectionIndex = (byte)DefaultInternalId.ConnectionIndex;
			}
		}

		/// <summary>
		/// Throws ArgumentException unless the high byte is a defined ConnectivityMode value.
		/// </summary>
		public SurfaceId(short idAsInt)
		{
			if (false == Enum.IsDefined(typeof(ConnectivityMode), (idAsInt >> 8) & 0x00ff))
				throw new ArgumentException("Not a valid ID; mode is out-of range.", nameof(idAsInt));

			m_connectivityMode = (byte)((idAsInt >> 8) & 0x00ff);
			m_connectionIndex = (byte)(idAsInt & 0x00ff);
		}

		public ConnectivityMode ConnectivityMode => (ConnectivityMode)m_connectivityMode;

		public short ConnectionIndex => m_connectionIndex;

		public static explicit operator SurfaceId(short idAsInt) => new SurfaceId(idAsInt);

		/// <summary>
		/// Mode value 2 with index 5 gives (2 &lt;&lt; 8) | 5 = 517. A mode value of 128 or more
		/// gives a negative short, which the short constructor decodes back correctly.
		/// </summary>
		public static implicit operator short(SurfaceId surfaceId)
		{
			int cmode = surfaceId.m_connectivityMode << 8;
			int sIndex = surfaceId.m_connectionIndex;
			return (short)((cmode | sIndex) & 0xffff);
		}

		/// <summary>
		/// Returns false with a default instance, instead of throwing, when the mode byte is
		/// undefined.
		/// </summary>
		public static bool TryParse(short idAsInt, out SurfaceId surfaceId)
		{
			if (Enum.IsDefined(typeof(ConnectivityMode), (idAsInt >> 8) & 0x00ff))
			{
				surfaceId = new SurfaceId(idAsInt);
				return true;
			}
			surfaceId = default(SurfaceId);
			return false;
		}

		public override string ToString()
		{
			return "<" + ConnectivityMode + " " + ConnectionIndex + ">";
		}
	}
}
