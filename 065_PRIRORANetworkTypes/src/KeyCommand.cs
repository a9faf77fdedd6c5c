/*
 * Holds one key press as three integers, a modifier bit mask, a key code and a scan code, in a
 * form that both protobuf-net and DataContract serializers can write. Apart from serialization,
 * the values are set only by the constructors, and equality and hashing compare all three numbers.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract, DataContract]
	public class KeyCommand
	{
		/// <summary>
		/// Each modifier is a distinct bit so they can be OR-ed together; for example Shift with
		/// Alt is 1 | 4 = 5, and (Modifiers &amp; AltModifier) != 0 tests for Alt.
		/// </summary>
		public const int ShiftModifier = (1 << 0);
		public const int CtrlModifier = (1 << 1);
		public const int AltModifier = (1 << 2);
		public const int CommandModifier = (1 << 3);
		public const int NoKeyCode = -1;

		[DataMember, ProtoMember(1)] private int m_modifiers;
		[DataMember, ProtoMember(2)] private int m_keyCode;
		[DataMember, ProtoMember(3)] private int m_scanCode;

		public KeyCommand(int modifiers, int keyCode, int scanCode)
		{
			Modifiers = modifiers;
			KeyCode = keyCode;
			ScanCode = scanCode;
		}

		// For ProtoBuff
		public KeyCommand() { }
		/// <summary>
		/// Copies the three integers, so the copy equals the source but shares no state with it.
		/// </summary>
		public KeyCommand(KeyCommand other)
		{
			KeyCode = other.KeyCode;
			ScanCode = other.ScanCode;
			Modifiers = other.Modifiers;
		}

		#region Properties

		public int Modifiers
		{
			get { return m_modifiers; }
			private set { m_modifiers = value; }
		}

		public int KeyCode
		{
			get { return m_keyCode; }
			private set { m_keyCode = value; }
		}

		public int ScanCode
		{
			get { return m_scanCode; }
			private set { m_scanCode = value; }
		}

		#endregion Properties

		#region Event Overrides

		public virtual bool Equals(KeyCommand other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Modifiers.Equals(other.Modifiers) && KeyCode.Equals(other.KeyCode) && ScanCode.Equals(other.ScanCode);
		}

		public override int GetHashCode()
		{
			// The XOR is order-blind, so hashes can collide; modifiers 1 with key code 2 and
			// modifiers 2 with key code 1 both give 3 ^ ScanCode.
			return Modifiers.GetHashCode() ^ KeyCode.GetHashCode() ^ ScanCode.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var other = obj as KeyCommand;

			if (other == null)
			{
				return false;
			}

			return Equals(other);
		}

		public override string ToString()
		{
			var str = new StringBuilder();
			str.Append("[KeyCode: ").Append(KeyCode).Append("]");
			str.Append("[ScanCode: ").Append(ScanCode).Append("]");
			str.Append("[Modifiers: ").Append(Modifiers).Append("]");
			return str.ToString();
		}

		#endregion Event Overrides
	}
}
