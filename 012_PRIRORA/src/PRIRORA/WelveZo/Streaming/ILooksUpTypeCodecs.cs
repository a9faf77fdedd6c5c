/*
 * Declares two lookups of a TypeCodec: one by CLR type, one by ParameterId.
 */
namespace PRIRORA.WelveZo.Streaming
{
    using System;

    public interface ILooksUpTypeCodecs
    {
        TypeCodec GetTypeEncoder(Type encodedType);

        TypeCodec GetTypeEncoder(ParameterId parameterId);
    }
}
