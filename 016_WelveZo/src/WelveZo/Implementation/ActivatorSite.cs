/*
 * Maps codecs to the types they encode and to parameter ids, so callers can find the codec for a
 * value or a parameter. The constructor first builds the type map from a fixed list of codec
 * instances. It then derives the parameter-id map from that type map, so the two steps must run in
 * that order. Both lookups return null when nothing matches.
 */
namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class ActivatorSite : ILooksUpTypeCodecs
    {
        private readonly Dictionary<Type, TypeCodec> _typeEncoders;
        private readonly Dictionary<ParameterId, TypeCodec> _parameterIdEncoders;

        public ActivatorSite()
        {
            TypeCodec[] codecs = new TypeCodec[]
            {
                new PackageOptions(),
                new ProcessConverter(),
                new PageFactory(),
                new ColourTypeCodec(),
                new ContextSettings(),
                new ToolbarSite(),
                new DeviceHelper(),
                new ReferenceInvoker(),
                new PluginManager()
            };

            // ToDictionary throws if two codecs report the same EncodedType, so each codec in the
            // list must encode a distinct type.
            _typeEncoders = codecs.ToDictionary(codec => codec.EncodedType, codec => codec);
            // Must run after _typeEncoders is assigned, because ExtractAssembly looks codecs up in
            // it.
            _parameterIdEncoders = ReplaceMemory();
        }

        private Dictionary<ParameterId, TypeCodec> ReplaceMemory()
        {
            // Ids without a TypeAttribute are dropped first, and ids whose attribute type has no
            // codec in the type map are dropped after the lookup.
            return AttributeHelpers.GetFromEnumEntries<ParameterId, TypeAttribute>()
                .Where(entry => entry.Value != null)
                .Select(ExtractAssembly)
                .Where(entry => entry.wordStream != null)
                .ToDictionary(entry => entry.id, entry => entry.wordStream);
        }

        public TypeCodec GetTypeEncoder(Type encodedType)
        {
            TypeCodec codec;

            return _typeEncoders.TryGetValue(encodedType, out codec) ? codec : null;
        }

        public TypeCodec GetTypeEncoder(ParameterId parameterId)
        {
            TypeCodec codec;

            return _parameterIdEncoders.TryGetValue(parameterId, out codec) ? codec : null;
        }

        private WindowAttribute<ParameterId, TypeCodec> ExtractAssembly(KeyValuePair<ParameterId, TypeAttribute> entry)
        {
            return new WindowAttribute<ParameterId, TypeCodec>(entry.Key, GetTypeEncoder(entry.Value.Type));
        }
    }
}
