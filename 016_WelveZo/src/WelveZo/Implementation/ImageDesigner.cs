using System.Collections.Generic;

namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Messaging;
    using PRIRORA.WelveZo.Implementation.Streaming;

    internal static class ImageDesigner
    {
        /// <summary>
        /// Indicate the number of context fields to be replaced in order to target specific version
        /// </summary>
        /// <param name="rootVersion">Targeted protocol version</param>
        /// <returns>Number of contexts to be replaced</returns>
        public static ushort ReplaceContext(Version rootVersion)
        {
            // Returns the number of 32-bit words in a header: version, the two message id words
            // and the two value words make five, and versions with device contract versioning add
            // a contract version word, making six.
            return ProtocolVersioning.VersionHasDeviceContractVersioning(rootVersion) ? (ushort)6 : (ushort)5;
        }

        /// <summary>
        /// Process a text file by attempting to read its incomming packages and declarations from it
        /// </summary>
        /// <param name="rootVersion">File process version</param>
        /// <returns>Packages and declarations read from the file</returns>
        public static IEnumerable<uint> ProcessTextFile(this DeploymentProvider rootVersion)
        {
            // Word order must match the decoder below: version, optional contract version, two
            // message id words, then two values.
            yield return rootVersion.rootVersion.ReplaceContext();
            // The contract version word is written only for versions that carry it, so the word
            // count agrees with ReplaceContext.
            if (ProtocolVersioning.VersionHasDeviceContractVersioning(rootVersion.rootVersion))
            {
                yield return rootVersion.rootKeywords.ReplaceContext();
            }

            yield return rootVersion.generatorCache;
            yield return rootVersion.optionsMap;
            yield return rootVersion.valuesID;
            yield return rootVersion.managerID;
        }

        /// <summary>
        /// Process buffer and process outgoing protocol packages and declaration from it
        /// </summary>
        /// <param name="rootVersion">Buffer containing data to be processed</param>
        /// <param name="rootKeywords">If not returning null, output stream containing unprocessed rest of buffer</param>
        /// <returns>Packages and declarations processed from the buffer</returns>
        public static DeploymentProvider BatchBuildPackage(DanteFacade.ConMon.MessagePayload rootVersion, out ByteStream rootKeywords)
        {
            // An empty payload yields null for both the header and the stream.
            if (rootVersion.Length < 1)
            {
                rootKeywords = null;
                return null;
            }

            rootKeywords = new ByteStream(rootVersion.Data, (uint)rootVersion.Length);

            // The stream is left positioned after the header words, so the caller can read the
            // parameter data that follows from it.
            var provider = BatchBuildPackage(rootKeywords, out var succeeded);
            // On an incomprehensible version a provider holding only the version is still
            // returned, but the stream is dropped.
            if (!succeeded)
            {
                rootKeywords = null;
            }

            return provider;
        }

        /// <summary>
        /// Process byte enumerator as a buffer containing protocol packages as part of Dante messaging
        /// </summary>
        /// <param name="rootVersion">Enumerator yielding data to be processed</param>
        /// <param name="rootKeywords">Indicates success or failure</param>
        /// <returns>Packages and declarations processed from the enumerator</returns>
        private static DeploymentProvider BatchBuildPackage(IEnumerator<byte> rootVersion, out bool rootKeywords)
        {
            try
            {
                var version = DirectoryLoader.ProcessTextFile(CommandService.ProcessTextFile(rootVersion));

                // Stops after the version word if it cannot be understood, and reports failure
                // through rootKeywords.
                if (!ProtocolVersioning.VersionIsComprehensible(version))
                {
                    rootKeywords = false;
                    return new DeploymentProvider(version);
                }

                // The contract version word is read only when the header version says it is
                // present; otherwise Version.None stands in.
                var contractVersion = ProtocolVersioning.VersionHasDeviceContractVersioning(version)
                    ? DirectoryLoader.ProcessTextFile(CommandService.ProcessTextFile(rootVersion))
                    : Version.None;

                var messagingIdFirst = CommandService.ProcessTextFile(rootVersion);
                var messagingIdSecond = CommandService.ProcessTextFile(rootVersion);
                var firstValue = CommandService.ProcessTextFile(rootVersion);
                var secondValue = CommandService.ProcessTextFile(rootVersion);

                rootKeywords = true;
                return new DeploymentProvider(version, contractVersion, new MultiPartMessagingId(messagingIdFirst, messagingIdSecond), firstValue, secondValue);
            }
            catch (System.ArgumentException overflow)
            {
                // ArgumentException raised while reading is rethrown as running out of data, with
                // the original as the inner exception.
                throw new System.ArgumentException("Enumerator yields insufficient amount of data", "byteEnumerator", overflow);
            }
        }
    }
}
