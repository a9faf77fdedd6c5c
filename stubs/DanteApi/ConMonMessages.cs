// Stand-in for the Dante API's accessors of a received ConMon message (conmon_message_head_*) and of
// the body of a metering message (conmon_metering_message_*). A metering message body holds a
// version byte, a reserved byte, the number of transmit and of receive channels (16 bits each,
// network byte order), then one peak byte per channel, transmit channels first.
public abstract unsafe partial class NativeMethods
{
    const int MeteringPeaksOffset = 6;

    public static conmon_vendor_id_t* conmon_message_head_get_vendor_id(conmon_message_head* p0) { return p0 == null ? null : (conmon_vendor_id_t*)p0->vendor_id; }
    public static dante_instance_id* conmon_message_head_get_source(conmon_message_head* p0) { return p0 == null ? null : &p0->source; }
    public static ushort conmon_message_head_get_body_size(conmon_message_head* p0) { return p0 == null ? (ushort)0 : p0->body_size; }

    public static uint conmon_metering_message_parse(conmon_message_body_t* p0, byte* version, ushort* numTxChannels, ushort* numRxChannels)
    {
        var body = (byte*)p0;
        *version = body[0];
        *numTxChannels = (ushort)(body[2] << 8 | body[3]);
        *numRxChannels = (ushort)(body[4] << 8 | body[5]);
        return Success;
    }

    public static byte* conmon_metering_message_get_peaks_const(conmon_message_body_t* p0, ushort index) { return (byte*)p0 + MeteringPeaksOffset + index; }
}
