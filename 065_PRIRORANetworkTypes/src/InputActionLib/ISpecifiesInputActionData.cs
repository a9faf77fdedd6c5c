namespace PRIRORA.NetworkTypes.InputActionLib
{
	/// <summary>
	/// Something that carries the data an input action compares with (the arguments of an
	/// incoming GPI, MIDI, timecode or event input).
	/// </summary>
	public interface ISpecifiesInputActionData
	{
		/// <summary>
		/// The data the input carries.
		/// </summary>
		IInputActionData Data { get; }
	}
}
