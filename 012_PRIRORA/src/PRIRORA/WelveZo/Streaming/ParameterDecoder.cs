using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib.Composition;

namespace PRIRORA.WelveZo.Streaming
{
    /// <summary>
    ///     Sorta-base class house code common to both requests and updates, ie, sets and encommands
    /// </summary>
    public abstract class ParameterDecoder : EphemeralObject
    {
        #region Constructors

        protected ParameterDecoder(VersionedParameterId versionedParameterId)
        {
            VersionedParameterId = versionedParameterId;
            // Computed once from the parameter id; it decides whether every channel entry starts
            // with a channel word.
            DecodeChannelNumbers = ParameterIdHelpers.IsPerChannel(VersionedParameterId.ParameterId);
        }

        #endregion

        #region Properties

        public readonly VersionedParameterId VersionedParameterId;

        public ParameterStateCollection ParameterStates
            // ReSharper disable once PossibleNullReferenceException
            => new ParameterStateCollection(VersionedParameterId, ParameterChannelDatas ?? Enumerable.Empty<ParameterChannelData>());

        // ReSharper disable once MemberCanBeProtected.Global
        // ReSharper disable once UnusedMember.Global
        public bool FailedChecksum { get; protected set; }

        protected ParameterChannelData[] ParameterChannelDatas { get; set; }

        protected bool DecodeChannelNumbers { get; private set; }

        #endregion

        #region Methods

        protected TypeCodec GetTypeCodec(ILooksUpTypeCodecs typeCodecs)
        {
            return typeCodecs.GetTypeEncoder(VersionedParameterId.ParameterId);
        }

        #endregion

        #region Protected members

        /// <summary>
        ///     Returns the decoded channel number, if the parameter is per-channel,
        ///     or null otherwise.
        /// </summary>
        protected uint? TryDecodeOneChannelNumber(IEnumerator<uint> words, ref uint wordCounter)
        {
            if (!DecodeChannelNumbers)
                return null;

            // A per-channel parameter whose payload is out of words throws here.
            if (!words.MoveNext())
                throw new InvalidOperationException();

            wordCounter++;
            return words.Current;
        }

        #endregion
    }
}
