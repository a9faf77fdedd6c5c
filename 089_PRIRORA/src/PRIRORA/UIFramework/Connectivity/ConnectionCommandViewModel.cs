/*
 * Wraps one remote-machine command record for display; the record's Name serves as the label and
 * as the sole basis for equality, hashing and ToString.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Connectivity
{
	public class ConnectionCommandViewModel
	{
        public ConnectionCommandViewModel() { }
		public PRIRORA.NetworkTypes.RemoteMachineCommandData CommandData { get; set; }

		public string UIVisibleName
		{
			// Reads through to CommandData, so CommandData must be set before this, Equals,
			// GetHashCode or ToString is used.
			get { return CommandData.Name; }
		}

		#region IEquatable Interface

		public bool Equals(ConnectionCommandViewModel other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(other, this))
				return true;
			if (other.GetType() != GetType())
				return false;
			return UIVisibleName.Equals(other.UIVisibleName);
		}

		#endregion

		#region Overriden methods
		public override bool Equals(object other)
        {
            return Equals(other as ConnectionCommandViewModel);
        }

        public override int GetHashCode()
        {
            return UIVisibleName.GetHashCode();
        }

        public override string ToString()
        {
            return UIVisibleName;
        }
		#endregion

	}
}
