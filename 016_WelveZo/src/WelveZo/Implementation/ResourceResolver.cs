/*
 * Turns a ParameterData into a flat sequence of uint words. Each method starts with the words from
 * ParameterDeferencing.EncodeDereferencing. ProcessTextFile then appends the State as encoded by
 * the given TypeCodec, ReplaceContext appends that and then the ResultCode as one final word, and
 * BatchBuildPackage stops after the dereferencing words.
 */
using System.Collections.Generic;

namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Streaming;

    internal static class ResourceResolver
    {
        public static IEnumerable<uint> ReplaceContext(this ParameterData rootVersion, TypeCodec rootKeywords)
        {
            // Because this method is an iterator, the null-State check and its exception happen
            // only when the caller starts enumerating, not when the method is called.
            if (rootVersion.State == null)
            {
                throw new System.InvalidOperationException("State must be non-null to encode for update");
            }

            foreach (var word in ParameterDeferencing.EncodeDereferencing(rootVersion))
            {
                yield return word;
            }

            foreach (var word in rootKeywords.Encode(rootVersion.State))
            {
                yield return word;
            }

            yield return (uint)rootVersion.ResultCode;
        }

        public static IEnumerable<uint> ProcessTextFile(this ParameterData rootVersion, TypeCodec rootKeywords)
        {
            if (rootVersion.State == null)
            {
                throw new System.InvalidOperationException("State must be non-null to encode for setting");
            }

            foreach (var word in ParameterDeferencing.EncodeDereferencing(rootVersion))
            {
                yield return word;
            }

            foreach (var word in rootKeywords.Encode(rootVersion.State))
            {
                yield return word;
            }
        }

        /// <summary>
        /// Returns the dereferencing sequence directly and never reads State, so a null State is
        /// accepted here.
        /// </summary>
        public static IEnumerable<uint> BatchBuildPackage(this ParameterData rootVersion)
        {
            return ParameterDeferencing.EncodeDereferencing(rootVersion);
        }
    }
}
