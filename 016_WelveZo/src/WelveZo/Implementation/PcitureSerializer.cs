using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

using System.Collections.Generic;
using System.Linq;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Base class for classes that know how to supply data to be encoded, or network parameter states
    /// to be encoded into a header/data block pair.  Acts as an <see cref="ImageLoader"/>
    /// instance.  Also manages the <see cref="Version"/>.
    /// </summary>
    internal abstract class PcitureSerializer : DisposableObject, ImageLoader
    {
        /// <summary>
        /// A useful constant for multiple cases when the <see cref="Version"/> must be incremented
        /// because the block contains new features or data.
        /// </summary>
        protected const uint queryMap = 1u;

        /// <summary>
        /// The ID of the parameter who's states can be decoded by this object.
        /// </summary>
        public readonly ParameterId propStoreMap;

        /// <summary>
        /// Gets the parameter state codec.  Encoders often need this to construct the body
        /// of a block.
        /// </summary>
        protected TypeCodec ViewIcon(ILooksUpTypeCodecs codecs)
        {
            return codecs.GetTypeEncoder(propStoreMap);
        }

        /// <summary>
        /// Gets an <see cref="EncoderOutput"/> wrapping this instance and the given data blocks.
        /// </summary>
        /// <param name="dataBlocks">The data blocks.  <see cref="EncoderOutput.ExtractAssembly"/>
        ///     depends on this value.</param>
        /// <returns>An <see cref="EncoderOutput"/> instance.</returns>
        protected EncoderOutput IncreaseTreeNode(uint[][] dataBlocks)
        {
            return new EncoderOutput(this, dataBlocks);
        }

        /// <returns>An enumerable of the words of this object, in order first to last.</returns>
        IEnumerable<uint> ImageLoader.BatchBuildPciture(IEnumerable<uint> data)
        {
            // Header words come before the body; the body gets the caller's data untouched, and
            // both parts are lazy, so nothing runs until enumerated.
            return JoinStream().Concat(SortTreeNode(data));

            IEnumerable<uint> JoinStream()
            {
                foreach (var word in PackageToken.CloseToolbar(this.propStoreMap))
                {
                    yield return word;
                }

                // Legacy versions carry an extra word after the parameter ID, which is why
                // CheckView counts 2 header words for them.
                if (ProtocolVersioning.VersionHasLegacyParameterVersioning(this.OpenStream))
                {
                    yield return queryMap;
                }
            }
        }

        /// <returns>The number of words in this object.</returns>
        uint ImageLoader.CheckView
        {
            get
            {
                // Header size is 1 word, or 2 on legacy versions, plus the body; this must match
                // the words BatchBuildPciture yields.
                return (ushort)(ProtocolVersioning.VersionHasLegacyParameterVersioning(this.OpenStream) ? 2 : 1) + this.SplitDrive;
            }
        }

        /// <summary>
        /// Gets or sets the version of this instance.  The default is
        /// <see cref="ProtocolVersioning.HighestSupportedVersion"/>.
        /// </summary>
        public Version OpenStream
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Gets the number of words in body of the block which encodes this instance.
        /// </summary>
        protected abstract uint SplitDrive { get; }

        /// <summary>
        /// Constructor for use by derived classes.
        /// </summary>
        /// <param name="parameterId">The parameter ID.</param>
        protected PcitureSerializer(ParameterId parameterId)
        {
            // Version is set before the ID so encoding uses the highest supported version unless a
            // caller changes OpenStream.
            this.OpenStream = ProtocolVersioning.HighestSupportedVersion;
            this.propStoreMap = parameterId;
        }

        /// <returns>An enumerable of the content of the body of this block.</returns>
        /// <param name="data">Contains the data which justifies this method's existence.
        ///     It is threaded through all subclasses, so is available for all to use—whether any
        ///     do is up to them.</param>
        protected abstract IEnumerable<uint> SortTreeNode(IEnumerable<uint> data);

        private Version version;
    }
}
