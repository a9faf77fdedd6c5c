/*
 * Declares lookup of a TypeCodec, keyed either by a CLR System.Type or by a ParameterId.
 */
using PRIRORA.WelveZo.Streaming;


namespace PRIRORA.WelveZo.Implementation.Streaming
{
    public interface ILooksUpTypeCodecs
    {
        TypeCodec GetTypeEncoder(System.Type encodedType);

        TypeCodec GetTypeEncoder(ParameterId parameterId);
    }
}
