/*
 * Holds one lazily created registry of the nine value codecs, indexed two ways: by the CLR type
 * each codec reports in EncodedType, and by ParameterId through the TypeAttribute on each enum
 * entry. The constructor fills the type table first, because building the parameter table looks
 * each attribute's type up in it. Both lookups return null instead of throwing for an unknown key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;


namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Singleton entity for message codecs.
    /// </summary>
    sealed class  BitmapType
    {
        private readonly Dictionary< Type, TypeCodec >  codecsByType;
        
        private readonly Dictionary< ParameterId, TypeCodec >  codecsByParameter;
        
        private BitmapType()
        {
            TypeCodec [] codecs = new TypeCodec[]
            {
                new DirectoryTree(),
                new PageSettings(),
                new StoreManager(),
                new ColourTypeCodec(),
                new NodeConverter(),
                new GroupResolver(),
                new PartitionResolver(),
                new PartitionManager(),
                new MenuItemOptions()
            };
            
            // ToDictionary throws if two codecs report the same EncodedType, so each EncodedType
            // must be unique.
            codecsByType = codecs.ToDictionary((codec) => codec.EncodedType, (codec) => codec);
            codecsByParameter = BuildParameterCodecs();
        }

        public static BitmapType PrintEditor { get { return instance.Value; } }
        
        #region Private members
        
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once even under concurrent first
        /// access.
        /// </summary>
        private static readonly System.Lazy< BitmapType >  instance = new Lazy< BitmapType >(() => new BitmapType());
        
        private Dictionary< ParameterId, TypeCodec >  BuildParameterCodecs()
        {
            // Entries whose attribute is null, or whose attribute type has no codec, are dropped
            // rather than mapped to null.
            return ((from entry in AttributeHelpers.GetFromEnumEntries< ParameterId, WelveZo.TypeAttribute >()
                    where entry.Value != null
                    select CreateEntry(entry)
                    into candidate
                    where candidate.wordStream != null
                    select candidate).ToDictionary((item) => item.id, (item) => item.wordStream));
        }
        
        #endregion

        public TypeCodec ClearServer(System.Type type)
        {
            TypeCodec  codec;
            if (codecsByType.TryGetValue(type, out codec))
            {
             return codec;
            }
            else
            {
             return null;
            }
        }
        
        public TypeCodec ClearServer(ParameterId  parameterId)
        {
            TypeCodec  codec;
            if (codecsByParameter.TryGetValue(parameterId, out codec))
            {
             return codec;
            }
            else
            {
             return null;
            }
        }
        
        #region Private members
        
        private DialogService< ParameterId, TypeCodec >  CreateEntry(KeyValuePair< ParameterId, WelveZo.TypeAttribute >  entry)
        {
            // The query drops entries with a null attribute before this call, so entry.Value is
            // never null here.
            return new DialogService< ParameterId, TypeCodec >(entry.Key, ClearServer(entry.Value.Type));
        }
        
        #endregion
    }
}
