/*
 * Holds a field's parameter factory and its other attributes; captionList is one shared empty
 * instance.
 */
using PRIRORA.IODevice.Control;

namespace IODevice;

internal sealed class SelectionDesigner
{
	public static readonly SelectionDesigner captionList = new();

	public ParameterFactory Factory { get; set; }

	public object[] Behaviours { get; set; }
}
