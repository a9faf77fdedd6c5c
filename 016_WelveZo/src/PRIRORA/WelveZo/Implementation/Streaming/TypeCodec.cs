namespace PRIRORA.WelveZo.Implementation.Streaming
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using UtilsLib;

    /// <summary>
    /// Abstract class type codec.
    /// </summary>
    public abstract class TypeCodec
    {
        /// <summary>
        /// Gets the type corresponding to object being encoded.
        /// </summary>
        public virtual Type EncodedType
        {
            get
            {
                // Subclasses can override EncodedType instead of carrying the attribute; the
                // lookup is called with false.
                TypeAttribute attribute = this.GetAttribute<TypeAttribute>(false);
                if (attribute == null)
                {
                    // Failing loudly here stops an unannotated codec from being registered quietly
                    // under a null key.
                    throw new Exception($"Annotate with {typeof(TypeAttribute)} or override");
                }

                return attribute.Type;
            }
        }

        /// <summary>
        /// Decodes unsigned integers into type object.
        /// </summary>
        /// <param name="reader">Binary reader to read words from.</param>
        /// <param name="maxWords">Representation of unsigned integers.</param>
        /// <returns>Type object.</returns>
        public virtual object Decode(BinaryReader reader, uint maxWords)
        {
            // By default nothing is read and null is returned, so a codec that does not override
            // this consumes no words from the stream.
            PriroraAssert.Assert(reader != null);
            return null;
        }

        /// <summary>
        /// Encodes type object into unsigned integers.
        /// </summary>
        /// <param name="obj">Type object to be encoded.</param>
        /// <returns>Enumerable representation of unsigned integers.</returns>
        public abstract IEnumerable<uint> Encode(object obj);
    }
}
