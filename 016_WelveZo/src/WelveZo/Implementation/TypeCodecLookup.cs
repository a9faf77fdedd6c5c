namespace WelveZo.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using PRIRORA.UtilsLib;

    /// <summary>Type resolver implementation.</summary>
    internal sealed class TypeCodecLookup
    {
        /// <summary>
        /// Lazy creation defers building both lookup tables until first use and makes sure only one
        /// instance is built, even when several threads access it.
        /// </summary>
        private static readonly Lazy<TypeCodecLookup> TypeCodecLookupLazy = new Lazy<TypeCodecLookup>(() => new TypeCodecLookup());

        private readonly Dictionary<Type, TypeCodec> typeToCodec;

        private readonly Dictionary<ParameterId, TypeCodec> parameterIdToCodec;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeCodecLookup" /> class.
        /// </summary>
        private TypeCodecLookup()
        {
            // Every entry must have a distinct EncodedType, or ToDictionary throws and the
            // resolver cannot be built; a codec without a TypeAttribute throws from EncodedType.
            TypeCodec[] typeCodecs = { new BoolCodec(), new ByteArrayCodec(), new AnalogueInputModeCodec(), new ColourTypeCodec(), new FloatCodec(), new IntCodec(), new OwnerTypeCodec(), new UIntCodec(), new VoidCodec() };
            this.typeToCodec = typeCodecs.ToDictionary(codec => codec.EncodedType, codec => codec);
            // This must run after typeToCodec is filled, because each parameter's codec is looked
            // up by type in that table.
            this.parameterIdToCodec = this.GetParameterIdToCodecMap();
        }

        /// <summary> Gets instance of TypeCodecLookup. </summary>
        public static TypeCodecLookup Instance => TypeCodecLookupLazy.Value;

        /// <summary>
        /// Returns codec instance given encoded type of object.
        /// This method is designed for embedded clients to get Codec enumeration from type.
        /// </summary>
        /// <param name="type">Encoded type.</param>
        /// <returns><see cref="TypeCodec" /> object.</returns>
        public TypeCodec GetCodec(Type type)
        {
            TypeCodec codec;
            // Yields null for types that have no codec instead of throwing, so callers have to
            // check the result.
            return this.typeToCodec.TryGetValue(type, out codec) ? codec : null;
        }

        /// <summary>
        /// Returns codec instance given Parameter id.
        /// </summary>
        /// <param name="id">Parameter ID for which Encoded type is needed.</param>
        /// <returns> Codec object.</returns>
        public TypeCodec GetCodec(ParameterId id)
        {
            TypeCodec codec;
            // Yields null for a parameter with no attribute, or for one whose attributed type has
            // no registered codec.
            return this.parameterIdToCodec.TryGetValue(id, out codec) ? codec : null;
        }

        /// <summary>
        /// Returns ParameterID TypeCodec mappings.
        /// </summary>
        /// <returns> Dictionary with ParameterId and TypeCodec mapping.</returns>
        private Dictionary<ParameterId, TypeCodec> GetParameterIdToCodecMap()
        {
            // Enum entries that have no TypeAttribute are skipped first, and then entries whose
            // type has no codec are dropped, so the map holds only resolvable parameters.
            return AttributeHelpers.GetFromEnumEntries<ParameterId, TypeAttribute>()
                .Where(pair => pair.Value != null)
                .Select(this.GetParameterIdCodec)
                .Where(pair => pair.wordStream != null)
                .ToDictionary(pair => pair.id, pair => pair.wordStream);
        }

        /// <summary>
        /// Returns the ParameterId and TypeCodec pair for an attributed parameter.
        /// </summary>
        /// <returns> Pair of ParameterId and TypeCodec.</returns>
        private WindowAttribute<ParameterId, TypeCodec> GetParameterIdCodec(KeyValuePair<ParameterId, TypeAttribute> pair)
        {
            return new WindowAttribute<ParameterId, TypeCodec>(pair.Key, this.GetCodec(pair.Value.Type));
        }
    }
}
