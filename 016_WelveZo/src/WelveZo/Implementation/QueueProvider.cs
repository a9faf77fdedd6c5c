using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;

using System;
using System.Collections.Generic;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Static class for extension methods that convert this type to a header stream, given
    /// suitable codecs for the various kinds of data to encode.
    /// </summary>
    internal static class QueueProvider
    {
        /// <summary>
        /// Returns an enumerable for the contents of a Change command with this header, using a
        /// given parameter codec to encode the parameter <see cref="ParameterData.State"/>.
        /// </summary>
        /// <returns>The required protocol words.</returns>
        /// <param name="codec">Codec for <see cref="ParameterData.State"/>.</param>
        /// <remarks>We use a <see cref="TypeCodec"/> rather than an ILS to make unit
        /// testing easier.</remarks>
        public static IEnumerable<uint> CloseToolbar(this ParameterData parameter,
            TypeCodec codec)
        {
            // Being an iterator, this check runs only when enumeration starts, not when the method
            // is called.
            if (parameter.State == null)
            {
                throw new InvalidOperationException(
                    $"{nameof(parameter.State)} must be non-null to encode for update");
            }

            // Word order is fixed: dereferencing words, then the encoded state, then the result
            // code; a decoder reads them in that sequence.
            foreach (var word in ParameterDeferencing.EncodeDereferencing(parameter))
            {
                yield return word;
            }

            foreach (var word in codec.Encode(parameter.State))
            {
                yield return word;
            }

            // The result code trails the state, and only Change commands carry it; Set commands
            // end after the state.
            yield return (uint)parameter.ResultCode;
        }

        /// <summary>
        /// Returns an enumerable for the contents of a Get command with this header.
        /// </summary>
        /// <returns>The required protocol words.</returns>
        public static IEnumerable<uint> ReplaceMemory(this ParameterData parameter)
        {
            // A Get carries no state, so only the dereferencing words are sent and a null State is
            // allowed.
            return ParameterDeferencing.EncodeDereferencing(parameter);
        }

        /// <summary>
        /// Returns an enumerable for the contents of a Set command with this header, using a
        /// given parameter codec to encode the parameter <see cref="ParameterData.State"/>.
        /// </summary>
        /// <returns>The required protocol words.</returns>
        /// <param name="codec">Codec for <see cref="ParameterData.State"/>.</param>
        /// <remarks>We use a <see cref="TypeCodec"/> rather than an ILS to make unit
        /// testing easier.</remarks>
        public static IEnumerable<uint> ProcessContext(this ParameterData parameter,
            TypeCodec codec)
        {
            // Like Change, this throws only on first enumeration because the method is an
            // iterator.
            if (parameter.State == null)
            {
                throw new InvalidOperationException(
                    $"{nameof(parameter.State)} must be non-null to encode for setting");
            }

            foreach (var word in ParameterDeferencing.EncodeDereferencing(parameter))
            {
                yield return word;
            }

            // The same words as Change except no trailing result code.
            foreach (var word in codec.Encode(parameter.State))
            {
                yield return word;
            }
        }
    }
}
