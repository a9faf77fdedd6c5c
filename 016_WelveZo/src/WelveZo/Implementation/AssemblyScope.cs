/*
 * Builds two codec lookup tables once, in the constructor. The first maps each codec's EncodedType
 * to one of a fixed list of nine codec instances. The second maps ParameterId values to codecs by
 * reading each enum entry's TypeAttribute and looking its Type up in the first table. Both
 * GetTypeEncoder overloads return null when nothing matches instead of throwing.
 */
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelveZo.Implementation
{
    internal sealed class AssemblyScope : ILooksUpTypeCodecs
    {
        readonly Dictionary<Type, TypeCodec> codecsByType;

        readonly Dictionary<ParameterId, TypeCodec> codecsById;

        public AssemblyScope()
        {
            var codecs = new TypeCodec[] 
            {
                new StreamOptions(),
                new StoreTable(),
                new EmulatorDesigner(),
                new ColourTypeCodec(),
                new PartitionManager(),
                new ActionFactory(),
                new TemplateDictionary(),
                new ActivityLayout(),
                new PackageTable()
            };
            // ToDictionary throws if two codecs report the same EncodedType, so every codec in the
            // list must encode a distinct type.
            codecsByType = codecs.ToDictionary(codec => codec.EncodedType, codec => codec);

            // This has to run after codecsByType is assigned, because ToCodecPair resolves each
            // attribute's Type through it.
            codecsById = BuildCodecsById();
        }

        Dictionary<ParameterId, TypeCodec> BuildCodecsById()
        {
            // Enum entries without a TypeAttribute are dropped by the first filter. Entries whose
            // Type has no registered codec are dropped by the second.
            return AttributeHelpers.GetFromEnumEntries<ParameterId, TypeAttribute>()
                .Where(entry => (object)entry.Value != null)
                .Select(ToCodecPair)
                .Where(pair => pair.wordStream != null)
                .ToDictionary(pair => pair.id, pair => pair.wordStream);
        }

        ToolbarDesigner<ParameterId, TypeCodec> ToCodecPair(KeyValuePair<ParameterId, TypeAttribute> entry)
        {
            return new ToolbarDesigner<ParameterId, TypeCodec>(entry.Key, GetTypeEncoder(entry.Value.Type));
        }

        public TypeCodec GetTypeEncoder(Type encodedType)
        {
            if (!codecsByType.TryGetValue(encodedType, out TypeCodec output))
            {
                return null;
            }
            return output;
        }

        public TypeCodec GetTypeEncoder(ParameterId parameterId)
        {
            if (!codecsById.TryGetValue(parameterId, out TypeCodec output))
            {
                return null;
            }
            return output;
        }
    }

}
