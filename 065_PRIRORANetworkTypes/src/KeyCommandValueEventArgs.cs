/*
 * Carries an ordered list of key commands as a serializable value event. Two events are equal when
 * they are the same concrete type and hold equal commands in the same order, and the hash folds
 * the commands in that order so it agrees with equality.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract, DataContract]
	public class KeyCommandValueEventArgs : ValueEventArgs
	{
		public KeyCommandValueEventArgs()
		{
			KeyCommandArrayValue = new List<KeyCommand>();
		}

		/// <summary>
		/// Keeps the caller's list itself rather than a copy, so later changes to that list show
		/// through this event.
		/// </summary>
		public KeyCommandValueEventArgs(List<KeyCommand> keyCommandArrayValue)
		{
			KeyCommandArrayValue = keyCommandArrayValue;
		}

		public KeyCommandValueEventArgs(KeyCommandValueEventArgs e)
		{
			// Shares the other event's list, so both events see the same commands.
			KeyCommandArrayValue = e.KeyCommandArrayValue;
		}

		#region Properties

		[DataMember, ProtoMember(1)]
		public List<KeyCommand> KeyCommandArrayValue { get; private set; }

		#endregion Properties

		#region Event Overrides

		public override bool Equals(object obj)
		{
			return Equals(obj as KeyCommandValueEventArgs);
		}

		protected bool Equals(KeyCommandValueEventArgs other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(other, this))
			{
				return true;
			}

			if (other.GetType() != GetType()) return false;

			// Differing lengths end the check at once; otherwise each pair is compared with
			// object.Equals, which uses KeyCommand's override.
			if (other.KeyCommandArrayValue.Count != KeyCommandArrayValue.Count) return false;
			for (int i = 0; i < KeyCommandArrayValue.Count; ++i)
			{
				if (!Equals(KeyCommandArrayValue[i], other.KeyCommandArrayValue[i])) return false;
			}

			return true;
		}

		public override string ToString()
		{
			return base.ToString() + " " + KeyCommandArrayValue;
		}

		public override string ToDisplayString()
		{
			var sb = new StringBuilder();
			foreach (var keyCommand in KeyCommandArrayValue)
			{
				sb.Append(keyCommand).Append(" ");
			}
			return sb.ToString();
		}

		public override int GetHashCode()
		{
			var hashCode = 0;
			if (KeyCommandArrayValue != null)
			{
				foreach (var kc in KeyCommandArrayValue)
				{
					// Order matters: for two commands hashing to a and b the result is (a * 397) ^
					// b, so swapping them usually changes the hash.
					hashCode = (hashCode * 397) ^ kc.GetHashCode();
				}
			}
			return hashCode;
		}

		#endregion Event Overrides
	}
}
