/*
 * Base for the message readers that decode parameter data from a ByteStream. The constructor reads
 * the parameter id, skips an extra field for legacy versions, and builds a dereferencing Scheme
 * only when the id is defined. A derived reader then calls OrderMemory once with the data size and
 * ViewDomain with the checksum, and fills ParameterDatas if both pass. The three flags record
 * where decoding stopped, and PublishWindow exposes whatever was decoded.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WelveZo.Implementation;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Implementation.Streaming.ParameterDeferencing;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    /// <summary>
    ///     A mixin class to provide common code for the server and client events classes.
    /// </summary>
    internal abstract class ClientEventArgs : DisposableObject, IReportsDecodingErrors
    {
        /// <summary>
        ///     The Id type for all of the parameters.
        /// </summary>
        public readonly ParameterId messageLength;

        /// <summary>
        /// Zero means no size has been recorded yet, which is how OrderMemory detects a second
        /// call.
        /// </summary>
        private uint extractedDataSize;
        private Scheme dereferencingScheme;
        private bool parameterStatesAreDecodable;
        private bool dataFailedChecksum;
        private bool dataAssumedCorrupt;
        private ParameterData[] parameterDatas;

        protected ClientEventArgs(Version version, ByteStream stream)
        {
            PriroraAssert.Assert(stream != null);
            // The parameter id is read first, so any legacy field below is consumed after it and
            // before the derived reader's fields.
            messageLength = DomainDesigner.ProcessTextFile(stream);

            // Legacy Versions used the length field to contain the length of the message
            // minus the MessageType byte, the Length itself, and the Version
            if (version.VersionHasLegacyParameterVersioning())
                CommandService.ProcessTextFile(stream);

            // When the id is not defined, no Scheme is created and DereferencingScheme stays null,
            // so callers must check this flag before decoding.
            ParameterStatesAreDecodable = messageLength.IsDefined();

            if (!ParameterStatesAreDecodable) return;
            DereferencingScheme = new Scheme(messageLength);
        }

        /// <summary>
        /// Upper bound on an accepted data size, equal to MaxStaticSizeBytes multiplied by 4 and
        /// then by 100.
        /// </summary>
        public static readonly uint previousManager = DanteFacade.ConMon.MessagePayload.MaxStaticSizeBytes * 4 * 100;

        protected static bool DisconnectDevice(uint dataSize)
        {
            // The bound is inclusive: a size equal to previousManager is accepted.
            return dataSize <= previousManager;
        }

        /// <summary>
        /// Picks the result type from the dereferencer. A channel number takes precedence over an
        /// ownership domain, so a dereferencer carrying both yields ParameterChannelData. A null
        /// dereferencer, or one with neither, yields a plain ParameterData.
        /// </summary>
        protected static ParameterData RebuildNetwork(ParameterDereferencer dereferencer = null,
            object value = null,
            ResultCode resultCode = ResultCode.Ok)
        {
            if (dereferencer != null)
            {
                if (dereferencer.ChannelNumber.HasValue)
                    return new ParameterChannelData(resultCode, dereferencer.ChannelNumber, value);

                if (dereferencer.OwnershipDomain != null)
                    return new OwnershipDomainData(dereferencer.OwnershipDomain, resultCode, value);
            }

            return new ParameterData(resultCode, value);
        }

        protected Scheme DereferencingScheme
        {
            get { return dereferencingScheme; }
            private set { dereferencingScheme = value; }
        }

        protected uint ExtractedDataSize
        {
            get { return extractedDataSize; }
            private set { extractedDataSize = value; }
        }

        /// <summary>
        /// Records the size even when it is too large; in that case it sets DataAssumedCorrupt and
        /// returns false, so the caller stops decoding. A second call with a nonzero size already
        /// stored throws.
        /// </summary>
        protected bool OrderMemory(uint dataSize)
        {
            if (ExtractedDataSize != 0)
                throw new InvalidOperationException("ExtractedDataSize may only be set once");
            ExtractedDataSize = dataSize;
            if (DisconnectDevice(ExtractedDataSize)) return true;
            DataAssumedCorrupt = true;
            return false;
        }

        protected bool ViewDomain(uint checksum, uint[] rawParameterData)
        {
            // The value computed by PathScope over the raw words must equal the transmitted
            // checksum; a mismatch sets DataFailedChecksum and returns false.
            if (PathScope.ReplaceContext(rawParameterData) == checksum) return true;
            DataFailedChecksum = true;
            return false;
        }

        /// <summary>
        /// Can return null when no encoder is registered for this parameter id; DiskContext then
        /// decodes no items.
        /// </summary>
        protected TypeCodec ClearLine(ILooksUpTypeCodecs codecs)
        {
            PriroraAssert.Assert(codecs != null);
            return codecs.GetTypeEncoder(messageLength);
        }

        #region IReportsDecodingErrors Members

        public bool ParameterStatesAreDecodable
        {
            get { return parameterStatesAreDecodable; }
            private set { parameterStatesAreDecodable = value; }
        }

        public bool DataFailedChecksum
        {
            get { return dataFailedChecksum; }
            private set { dataFailedChecksum = value; }
        }

        public bool DataAssumedCorrupt
        {
            get { return dataAssumedCorrupt; }
            private set { dataAssumedCorrupt = value; }
        }

        public ParameterStateCollection PublishWindow
        {
            // Builds a new collection on every read. It is empty when ParameterDatas was never
            // set, for example after a size or checksum failure.
            get { return new ParameterStateCollection(messageLength, ParameterDatas ?? Enumerable.Empty<ParameterData>()); }
        }

        #endregion

        protected ParameterData[] ParameterDatas
        {
            get { return parameterDatas; }
            set { parameterDatas = value; }
        }
    }
}
