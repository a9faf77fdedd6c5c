/*
 * A shared MEF part that indexes every imported TypeCodec by the type it encodes. It then derives
 * a second index from ParameterId enum entries that carry a TypeAttribute, keyed by parameter.
 * Both lookups return null when nothing is found.
 */
using System;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.UtilsLib;

namespace WelveZo
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MenuResolver : ILooksUpTypeCodecs
    {
        private readonly Dictionary<Type, TypeCodec> codecsByType;

        private readonly Dictionary<ParameterId, TypeCodec> codecsByParameter;

        [ImportingConstructor]
        public MenuResolver([ImportMany] IEnumerable<TypeCodec> activePath)
        {
            // ToDictionary throws if two imported codecs report the same EncodedType, so each
            // encoded type may have only one codec.
            this.codecsByType = activePath.ToDictionary(GetEncodedType, GetCodecItself);
            // This must run after codecsByType is filled, because ToParameterCodec looks codecs up
            // through GetTypeEncoder(Type).
            this.codecsByParameter = BuildParameterCodecs();
        }

        private Dictionary<ParameterId, TypeCodec> BuildParameterCodecs()
        {
            var parameterInfoKvps = AttributeHelpers.GetFromEnumEntries<ParameterId, TypeAttribute>();
            // Enum entries without a TypeAttribute are dropped, and so are entries whose attribute
            // type has no imported codec, so codecsByParameter holds only usable codecs.
            var parameterKvps = parameterInfoKvps.Where(HasTypeAttribute)
                .Select(ToParameterCodec).Where(HasCodec);
            return parameterKvps.ToDictionary(GetParameterId, GetCodec);
        }

        public TypeCodec GetTypeEncoder(Type encodedType)
        {
            return (!this.codecsByType.TryGetValue(encodedType, out TypeCodec typeCodec))
                ? null
                : typeCodec;
        }

        public TypeCodec GetTypeEncoder(ParameterId parameterId)
        {
            return (!this.codecsByParameter.TryGetValue(parameterId, out TypeCodec typeCodec))
                ? null
                : typeCodec;
        }

        private static Type GetEncodedType(TypeCodec typeCodec) => typeCodec.EncodedType;

        private static TypeCodec GetCodecItself(TypeCodec typeCodec) => typeCodec;

        private static bool HasTypeAttribute(KeyValuePair<ParameterId, TypeAttribute> parameterInfo)
            => (!(parameterInfo.Value == null));

        private MenuItemConverter<ParameterId, TypeCodec> ToParameterCodec(KeyValuePair<ParameterId, TypeAttribute> parameterInfo)
            => new MenuItemConverter<ParameterId, TypeCodec>(parameterInfo.Key, GetTypeEncoder(parameterInfo.Value.Type));

        private static bool HasCodec(MenuItemConverter<ParameterId, TypeCodec> parameterCodec)
            => (!(parameterCodec.wordStream == null));

        private static ParameterId GetParameterId(MenuItemConverter<ParameterId, TypeCodec> parameterCodec) => parameterCodec.id;

        private static TypeCodec GetCodec(MenuItemConverter<ParameterId, TypeCodec> parameterCodec) => parameterCodec.wordStream;
    }
}
