using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

using System;
using System.Linq;

using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Looks up codecs for network parameters.  Allows general-purpose code to be written for
    /// decoding the various kinds of network parameter.
    /// </summary>
    /// <remarks>
    /// <para>Solution only.</para>
    /// </remarks>
    internal abstract class QueueConverter : DisposableObject, IReportsDecodingErrors
    {
        public readonly ParameterId propStoreMap;

        /// <summary>
        /// Constructor for use by derived types only.
        /// </summary>
        protected QueueConverter(Version version, ByteStream stream)
        {
            // The stream is read in a fixed order: the parameter ID first, then on legacy versions
            // one extra value that is read and discarded.
            PriroraAssert.Assert(stream != null);

            this.propStoreMap = PackageToken.ProcessContext(stream);
            if (ProtocolVersioning.VersionHasLegacyParameterVersioning(version))
            {
                // The return value is ignored; this only moves the stream past the legacy version
                // field so later reads line up.
                DomainEditor.ProcessContext(stream);
            }

            this.ParameterStatesAreDecodable = ParameterIdHelpers.IsDefined(this.propStoreMap);
            // For an undefined ID the constructor stops here, leaving DereferencingScheme null;
            // derived types must check ParameterStatesAreDecodable before using it.
            if (!this.ParameterStatesAreDecodable)
            {
                return;
            }

            this.DereferencingScheme = new ParameterDeferencing.Scheme(this.propStoreMap);
        }

        /// <summary>
        /// The maximum size of an extracted data block that this type will accept.
        /// </summary>
        public static readonly uint colorHeader = (4 * 100 * DanteFacade.ConMon.MessagePayload.MaxStaticSizeBytes);

        /// <summary>
        /// Determines if a given extraction size would be considered too large, causing
        /// <see cref="DataAssumedCorrupt"/> to become <c>true</c>.
        /// </summary>
        /// <param name="extractedDataSize">The extracted data size to test against
        ///     <see cref="colorHeader"/>.</param>
        /// <returns><c>true</c> if the extracted data size would be acceptable, <c>false</c>
        ///     otherwise.</returns>
        protected static bool RemoveReference(uint extractedDataSize)
        {
            // The limit is inclusive, so a size exactly equal to colorHeader is accepted.
            return extractedDataSize <= colorHeader;
        }

        /// <summary>
        /// Creates the <see cref="ParameterData"/> kind that suits the given dereferencer.
        /// </summary>
        /// <returns>A new <see cref="ParameterData"/>.</returns>
        protected static ParameterData SearchBuilder(ParameterDereferencer dereferencer = null,
            object state = null, ResultCode resultCode = default(ResultCode))
        {
            if (dereferencer != null)
            {
                // A channel number takes priority; an ownership domain is used only when no
                // channel number is present.
                if (dereferencer.ChannelNumber != null)
                {
                    return new ParameterChannelData(resultCode,
                        dereferencer.ChannelNumber, state);
                }
                else if (dereferencer.OwnershipDomain != null)
                {
                    return new OwnershipDomainData(dereferencer.OwnershipDomain, resultCode,
                        state);
                }
            }

            // No dereferencer, or one with neither channel nor domain, gives plain ParameterData.
            return new ParameterData(resultCode, state);
        }

        /// <summary>
        /// Gets a value identifying how to use <see cref="ParameterDereferencer"/>
        /// objects to get the appropriate network parameter states from the underlying
        /// byte stream.  This value is only <c>null</c> for an invalid parameter ID.
        /// </summary>
        /// <value>The <see cref="ParameterDeferencing.Scheme"/> of this instance.</value>
        protected ParameterDeferencing.Scheme DereferencingScheme
        {
            get { return dereferencingScheme; }
            private set { dereferencingScheme = value; }
        }

        /// <summary>
        /// Gets the size of the data block being extracted.
        /// </summary>
        protected uint ExtractedDataSize
        {
            get { return extractedDataSize; }
            private set { extractedDataSize = value; }
        }

        /// <summary>
        /// Sets <see cref="ExtractedDataSize"/>, which may only be done once, and checks it
        /// against <see cref="colorHeader"/>.
        /// </summary>
        /// <param name="size">The size of the data block being extracted.</param>
        /// <returns><c>true</c> if the size is acceptable, <c>false</c> otherwise, in which case
        ///     <see cref="DataAssumedCorrupt"/> becomes <c>true</c>.</returns>
        protected bool DeleteTreeNode(uint size)
        {
            // Zero doubles as "not set", so a first call with size 0 lets a later call set it
            // again.
            if (ExtractedDataSize != 0)
            {
                throw new InvalidOperationException(
                    $"{nameof(ExtractedDataSize)} may only be set once");
            }

            // The size is stored even when it is rejected, so ExtractedDataSize still reports the
            // oversize value.
            ExtractedDataSize = size;

            if (RemoveReference(ExtractedDataSize))
            {
                return true;
            }

            // Once set, the corrupt flag is never cleared by this class.
            DataAssumedCorrupt = true;
            return false;
        }

        /// <summary>
        /// Called on derived types to signal that a sequence of words have been added to the
        /// checksum, and the result now needs comparing against a transmitted checksum.
        /// </summary>
        /// <param name="calculatedChecksum">Checksum as calculated from this stream.</param>
        /// <param name="transmittedChecksum">Checksum as transmitted.</param>
        /// <returns><c>true</c> if <paramref name="transmittedChecksum"/> matches
        ///     <paramref name="calculatedChecksum"/>, <c>false</c>
        ///     otherwise.</returns>
        protected bool OrderQueue(uint calculatedChecksum, uint[] transmittedChecksum)
        {
            // The transmitted checksum arrives as words and is reduced to one value before the
            // compare.
            if (MenuCollection.CloseToolbar(transmittedChecksum) == calculatedChecksum)
            {
                return true;
            }

            // The checksum failure flag is sticky; a later matching checksum does not reset it.
            DataFailedChecksum = true;
            return false;
        }

        /// <summary>
        /// Looks up a parameter encoder in a <see cref="ILooksUpTypeCodecs"/> instance.
        /// </summary>
        /// <returns>
        /// The <see cref="TypeCodec"/> found for <see cref="propStoreMap"/>.
        /// </returns>
        protected TypeCodec SaveAction(ILooksUpTypeCodecs codecs)
        {
            PriroraAssert.Assert(codecs != null);

            return codecs.GetTypeEncoder(propStoreMap);
        }

        /// <summary>
        /// Determines if the <see cref="ParameterId"/> used to construct this
        /// instance is valid.
        /// </summary>
        /// <value><c>true</c> if the ID was valid, <c>false</c> otherwise.</value>
        public bool ParameterStatesAreDecodable
        {
            get { return parameterStatesAreDecodable; }
            private set { parameterStatesAreDecodable = value; }
        }

        /// <summary>
        /// Returns <c>true</c> if some part of the decoding process indicated that the
        /// data contained a checksum, but that it was failed.
        /// </summary>
        public bool DataFailedChecksum
        {
            get { return dataFailedChecksum; }
            private set { dataFailedChecksum = value; }
        }

        /// <summary>
        /// Returns <c>true</c> if some part of the decoding process indicated that the
        /// data was invalidly encoded in some way, meaning the data is not
        /// usable.
        /// </summary>
        public bool DataAssumedCorrupt
        {
            get { return dataAssumedCorrupt; }
            private set { dataAssumedCorrupt = value; }
        }

        /// <summary>
        /// Gets the parameter IDs and states from the byte stream this instance represents
        /// as an enumerable.
        /// </summary>
        /// <value>The parameter IDs and states, empty if <see cref="ParameterDatas"/> has not
        ///     been set.</value>
        public ParameterStateCollection ClearTreeNode
        {
            get
            {
                // A collection is always returned; before ParameterDatas is set it holds no
                // states, never null.
                return new ParameterStateCollection(this.propStoreMap,
                    this.ParameterDatas ?? Enumerable.Empty<ParameterData>());
            }
        }

        /// <summary>
        /// Gets or sets the value for <see cref="ClearTreeNode"/>.
        /// </summary>
        /// <value>The <see cref="ParameterData"/>s, or <c>null</c> if this has not been
        ///     set yet.</value>
        protected ParameterData[] ParameterDatas
        {
            get { return parameterDatas; }
            set { parameterDatas = value; }
        }

        private ParameterDeferencing.Scheme dereferencingScheme;
        private uint extractedDataSize;
        private bool parameterStatesAreDecodable;
        private bool dataFailedChecksum;
        private bool dataAssumedCorrupt;

        private ParameterData[] parameterDatas;
    }
}
