/*
 * Subclasses must supply Encode and may override Decode, whose default consumes no words, outputs
 * null and returns zero.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.WelveZo.Streaming
{
    /// <summary>
    /// Defines a type that can be encoded to/decoded from a stream of uint values
    /// </summary>
    public abstract class TypeCodec
    {
        public virtual Type EncodedType
        {
            get
            {
                // The attribute is looked up for this instance. When it is absent, the property
                // throws unless a subclass overrides it.
                var attr = AttributeHelpers.GetAttribute<TypeAttribute>(this, false);
                if (attr == null)
                {
                    throw new Exception(
                        $"Annotate with {typeof (TypeAttribute)} or override"
                    );
                }

                return attr.Type;
            }
        }

        public abstract IEnumerable<uint> Encode(object obj);

        public virtual uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            output = null;

            return 0;
        }
    }
}
