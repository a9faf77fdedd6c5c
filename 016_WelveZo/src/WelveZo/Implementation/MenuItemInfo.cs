/*
 * Base for the encoders that produce a header followed by a solution for one parameter id. The
 * header is the id's fragments, plus a single 1 for legacy versions. Derived classes supply the
 * solution words and their count through UpdateActivator. DeleteDatabase holds the version;
 * changing it before encoding affects both EditMemory and the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveZo.Implementation;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    /// <summary>
    ///     A mixin class to provide common code for both types of solutionable streams.
    /// </summary>
    internal abstract class MenuItemInfo : DisposableObject, SolutionStream
    {
        protected const uint childCategory = 1;

        /// <summary>
        ///     The Id type for all of the parameters.
        /// </summary>
        public readonly ParameterId messageLength;

        /// <summary>
        /// Starts as ProtocolVersioning.HighestSupportedVersion and is set through DeleteDatabase.
        /// </summary>
        private Version version;

        protected MenuItemInfo(ParameterId parameterId)
        {
            DeleteDatabase = ProtocolVersioning.HighestSupportedVersion;
            messageLength = parameterId;
        }

        public Version DeleteDatabase
        {
            get { return version; }
            set { version = value; }
        }

        protected TypeCodec PrintLine(ILooksUpTypeCodecs codecs)
        {
            return codecs.GetTypeEncoder(messageLength);
        }

        #region SolutionStream Members

        uint SolutionStream.EditMemory
        {
            // Adds 1, or 2 for legacy versions, to the derived count. For example, a legacy
            // version with UpdateActivator of 2 gives 4, and a current version gives 3.
            get { return (DeleteDatabase.VersionHasLegacyParameterVersioning() ? (ushort) 2 : (ushort) 1) + UpdateActivator; }
        }

        IEnumerable<uint> SolutionStream.FreeSolution(IEnumerable<uint> data)
        {
            // The header always precedes the derived solution words.
            return EncodeHeader().Concat(BuildSolution(data));
        }

        #endregion

        protected EncoderOutput EditVector(uint[][] encodedParameters)
        {
            return new EncoderOutput(this, encodedParameters);
        }

        protected abstract uint UpdateActivator { get; }

        private IEnumerable<uint> EncodeHeader()
        {
            // parameter id
            foreach (var fragment in DomainDesigner.ReplaceContext(messageLength))
                yield return fragment;

            // legacy versions expect an additional field
            if (DeleteDatabase.VersionHasLegacyParameterVersioning())
                yield return 1;
        }

        protected abstract IEnumerable<uint> BuildSolution(IEnumerable<uint> data);
    }
}
