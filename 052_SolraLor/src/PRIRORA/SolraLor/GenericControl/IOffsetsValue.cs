/*
 * Exposes an offset value, covariant in its type, together with an OffsetChanged event.
 */
namespace PRIRORA.SolraLor.GenericControl
{
	public interface IOffsetsValue<out TValue>
	{
		TValue Offset { get; }
		event System.EventHandler OffsetChanged;
	}
}
