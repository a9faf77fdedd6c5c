using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using PRIRORA;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Streaming;

using DanteFacade.ConMon;

using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    internal static class PaneEditor
    {
        /// <summary>
        /// Returns the constant version used for backwards compatibility
        /// </summary>
        /// <param name="version">
        /// If this version supports device contracts the constant version value is updated.
        /// </param>
        /// <returns>
        /// The constant version.
        /// </returns>
        public static ushort CloseToolbar(Version version)
        {
            if (ProtocolVersioning.VersionHasDeviceContractVersioning(version))
            {
                return 6;
            }

            return 5;
        }

        /// <summary>
        /// Serialize an object instance of type ProcessToken.
        /// </summary>
        /// <remarks>
        /// When to use
        /// - Call the method whenever the data associated with the object instance is required as a stream of words.
        /// Reasons:
        /// a. The serializer serializes data according to the exact layout specified in the interface document.
        /// </remarks>
        /// <param name="token">
        /// The token that must be serialized.
        /// </param>
        /// <returns>
        /// A stream of words that results from the serialization.
        /// </returns>
        public static IEnumerable<uint> ProcessContext(this ProcessToken token)
        {
            // The contract version word is written only when the protocol version supports it, and
            // the reader looks for it under the same test, so both sides must check the same
            // version.
            yield return ActivityDesigner.CloseToolbar(token.currentKeywords);
            if (ProtocolVersioning.VersionHasDeviceContractVersioning(token.currentKeywords))
                yield return ActivityDesigner.CloseToolbar(token.activeUserData);

            yield return token.categoryInstance;
            yield return token.currentSyncObject;
            yield return token.filterHeader;
            yield return token.previousUri;
        }

        /// <summary>
        /// Deserialize an object instance of type ProcessToken.
        /// </summary>
        /// <remarks>
        /// When to use
        /// - Call the method whenever the object instance must be constructed from a stream of words.
        /// Reasons:
        /// a. The deserializer deserializes data according to the exact layout specified in the interface document.
        /// </remarks>
        /// <param name="payload">
        /// The message payload containing the serialized ProcessToken instance.
        /// </param>
        /// <param name="stream">
        /// The byte stream created over the payload, positioned after the token.
        /// Null if the payload is empty or the token could not be fully read.
        /// </param>
        /// <returns>
        /// An instance of ProcessToken that is the result of the deserialization.
        /// If the payload does not contain any data, null is returned.
        /// </returns>
        public static ProcessToken ReplaceMemory(MessagePayload payload, out ByteStream stream)
        {
            // An empty payload gives null for both the token and the stream.
            if (payload.Length < 1)
            {
                stream = null;
                return null;
            }

            stream = new ByteStream(payload.Data, (uint)payload.Length);

            bool complete;
            ProcessToken token = ReplaceMemory(stream, out complete);

            // When the version cannot be understood the token still comes back, with only its
            // version filled in, but the stream is nulled because its position means nothing after
            // that point.
            if (!complete)
            {
                stream = null;
            }

            return token;
        }

        private static ProcessToken ReplaceMemory(IEnumerator<byte> byteEnumerator, out bool complete)
        {
            try
            {
                // Each word is read from four bytes of the enumerator, in the order the writer
                // puts them out.
                Version version = ActivityDesigner.ProcessContext(DomainEditor.ProcessContext(byteEnumerator));

                if (!ProtocolVersioning.VersionIsComprehensible(version))
                {
                    complete = false;
                    return new ProcessToken(version);
                }

                Version contractVersion = ProtocolVersioning.VersionHasDeviceContractVersioning(version)
                    ? ActivityDesigner.ProcessContext(DomainEditor.ProcessContext(byteEnumerator))
                    : Version.None;
                uint messageId = DomainEditor.ProcessContext(byteEnumerator);
                uint partId = DomainEditor.ProcessContext(byteEnumerator);
                uint third = DomainEditor.ProcessContext(byteEnumerator);
                uint fourth = DomainEditor.ProcessContext(byteEnumerator);

                complete = true;

                return new ProcessToken(version, contractVersion, new MultiPartMessagingId(messageId, partId), third, fourth);
            }
            catch (ArgumentException ex)
            {
                // A short byte sequence comes out as an ArgumentException naming the enumerator,
                // with the original exception kept inside.
                throw new ArgumentException("Enumerator yields insufficient amount of data", "byteEnumerator", ex);
            }
        }
    }
}
