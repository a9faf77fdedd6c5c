/*
 * Keeps one shared registry that finds the TypeCodec for a CLR type or for a ParameterId. The
 * constructor first keys a fixed list of nine codecs by EncodedType. It then reads the
 * TypeAttribute on each ParameterId entry and resolves that attribute's type through the first
 * map. Both lookups return null when nothing is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal sealed class OptionsContext
    {
        /// <summary>
        /// Lazy's default mode runs the constructor once, even when several threads ask for the
        /// instance at the same time.
        /// </summary>
        private static readonly Lazy<OptionsContext> nameAvailable =
            new Lazy<OptionsContext>(() => new OptionsContext());

        private readonly Dictionary<Type, TypeCodec> versionList;

        private readonly Dictionary<ParameterId, TypeCodec> outputCache;

        private OptionsContext()
        {
            IEnumerable<TypeCodec> enumerable = new TypeCodec[]
            {
                new OutlineType(),
                new DiskStack(),
                new ControlSerializer(),
                new ColourTypeCodec(),
                new DeploymentEventArgs(),
                new ProcessSerializer(),
                new GroupEditor(),
                new PaneLayout(),
                new MenuHelper()
            };
            // ToDictionary throws if two codecs report the same EncodedType, so each type can have
            // only one codec.
            versionList = enumerable.ToDictionary((TypeCodec nameAvailable) => nameAvailable.EncodedType,
                (TypeCodec nameAvailable) => nameAvailable);
            // This has to come after the type map is built, because CleanBookmark resolves each
            // attribute's type through ExtractActivity(Type).
            outputCache = DisableConnection();
        }

        public static OptionsContext JoinEditor => nameAvailable.Value;

        private Dictionary<ParameterId, TypeCodec> DisableConnection()
        {
            // Enum entries that have no TypeAttribute are dropped first, and entries whose
            // attribute type has no registered codec are dropped after resolution, so such
            // parameters get null from ExtractActivity(ParameterId).
            return AttributeHelpers.GetFromEnumEntries<ParameterId, TypeAttribute>()
                .Where((KeyValuePair<ParameterId, TypeAttribute> nameAvailable) =>
                    (object)nameAvailable.Value != null)
                .Select(CleanBookmark).Where((IconSite<ParameterId, TypeCodec> nameAvailable) =>
                    nameAvailable.wordStream != null)
                .ToDictionary((IconSite<ParameterId, TypeCodec> nameAvailable) => nameAvailable.id,
                    (IconSite<ParameterId, TypeCodec> nameAvailable) => nameAvailable.wordStream);
        }

        /// <summary>
        /// Returns null rather than throwing for a type that has no codec; a null argument is
        /// passed straight on to TryGetValue.
        /// </summary>
        public TypeCodec ExtractActivity(Type nameAvailable)
        {
            if (!versionList.TryGetValue(nameAvailable, out var codec))
            {
                return null;
            }

            return codec;
        }

        public TypeCodec ExtractActivity(ParameterId nameAvailable)
        {
            if (!outputCache.TryGetValue(nameAvailable, out var codec))
            {
                return null;
            }

            return codec;
        }

        private IconSite<ParameterId, TypeCodec> CleanBookmark(KeyValuePair<ParameterId, TypeAttribute> nameAvailable)
        {
            // The earlier filter guarantees the attribute is non-null here, but the codec in the
            // pair may still be null.
            return new IconSite<ParameterId, TypeCodec>(nameAvailable.Key, ExtractActivity(nameAvailable.Value.Type));
        }
    }
}
