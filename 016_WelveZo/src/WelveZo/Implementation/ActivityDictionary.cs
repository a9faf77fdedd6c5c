/*
 * Builds two lookup tables of codecs that turn values into 32-bit words and back. One table is
 * keyed by the CLR type that each built-in codec encodes. The other is keyed by ParameterId and is
 * derived from the TypeAttribute on each enum entry. The constructor must fill the type table
 * first, because BuildParameterTypes resolves each attribute's type through GetTypeEncoder(Type).
 * Both lookups return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal sealed class ActivityDictionary : ILooksUpTypeCodecs
    {
        private readonly Dictionary<Type, TypeCodec> typeEncoders;
        private readonly Dictionary<ParameterId, TypeCodec> parameterTypes;

        public ActivityDictionary()
        {
            var builtinTypes = new TypeCodec[]
            {
                new FunctionResolver(), 
                new ContextSet(),
                new DockingPaneFactory(), 
                new ColourTypeCodec(),
                new XmlFileDictionary(), 
                new ConfigFactory(), 
                new CommandSet(),
                new BuilderStream(),
                new DomainManager(),
            };
            // ToDictionary throws ArgumentException if two codecs report the same EncodedType, so
            // each built-in codec must encode a distinct type.
            typeEncoders = builtinTypes.ToDictionary(codec => codec.EncodedType, codec => codec);

            // This must run after typeEncoders is assigned, because GetParameterCodec reads that
            // table.
            parameterTypes = BuildParameterTypes();
        }

        private Dictionary<ParameterId, TypeCodec> BuildParameterTypes()
        {
            // Entries with a null attribute are dropped, and so are entries whose attribute type
            // has no built-in codec, so GetTypeEncoder(ParameterId) returns null for both.
            return AttributeHelpers.GetFromEnumEntries<ParameterId, TypeAttribute>()
                .Where(entry => entry.Value != null)
                .Select(GetParameterCodec)
                .Where(info => info.wordStream != null)
                .ToDictionary(info => info.id, info => info.wordStream);
        }

        public TypeCodec GetTypeEncoder(Type encodedType)
        {
            TypeCodec typeCodec;
            if (!typeEncoders.TryGetValue(encodedType, out typeCodec))
            {
                return null;
            }
            return typeCodec;
        }

        public TypeCodec GetTypeEncoder(ParameterId parameterId)
        {
            TypeCodec typeCodec;
            if (!parameterTypes.TryGetValue(parameterId, out typeCodec))
            {
                return null;
            }
            return typeCodec;
        }

        private DiskInfo<ParameterId, TypeCodec> GetParameterCodec(KeyValuePair<ParameterId, TypeAttribute> entry)
        {
            return new DiskInfo<ParameterId, TypeCodec>(entry.Key, GetTypeEncoder(entry.Value.Type));
        }
    }
}
