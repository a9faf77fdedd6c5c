/*
 * Event argument that carries a single OscDeviceType value through the generic enum base.
 */
namespace PRIRORA.NetworkTypes.OSC
{
	public class OscDeviceTypeValueEventArgs : EnumValueEventArgs<OscDeviceType>
	{
	    public OscDeviceTypeValueEventArgs(OscDeviceType deviceType) : base(deviceType)
	    {}
	}
}
