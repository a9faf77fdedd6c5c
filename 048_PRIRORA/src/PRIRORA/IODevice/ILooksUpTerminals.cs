namespace PRIRORA.IODevice
{
	using PRIRORA.SolraLor.Connections;


	/// <summary>
	/// Represent a container from and to which members of a communications family can listen and talk.
	/// </summary>
	/// <seealso cref="Terminal"/>
	public interface ILooksUpTerminals
	{
		/// <summary>
		/// Find a Terminal instance if one exists at a position within the enumeration of the
		/// <see cref="PRIRORA.SolraLor.Connections.IoFamilyBase"/>.
		/// </summary>
		/// <param name="portIndex">The index into the familie's enumeration.</param>
		/// <returns>The desired terminal or null.</returns>
		Terminal GetTxTerminal(int portIndex);
		/// <summary>
		/// Find a Terminal instance if one exists at a position within the enumeration of the
		/// <see cref="PRIRORA.SolraLor.Connections.IoFamilyBase"/>.
		/// </summary>
		/// <param name="portIndex">The index into the familie's enumeration.</param>
		/// <returns>The desired terminal or null.</returns>
		Terminal GetRxTerminal(int portIndex);
	}
}
