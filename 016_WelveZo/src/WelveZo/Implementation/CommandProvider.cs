/*
 * Holds the fixed header that starts every message payload, either built from values or read as
 * big-endian 32-bit words, and written back out through Fields. When read, the protocol version
 * decides whether a device contract version word follows, and that choice is kept in
 * HasLegacyParameterVersion. The same flag drives Fields and HeaderSize, so the words written and
 * the word count match the layout the reading constructor expects.
 */
using System.Collections.Generic;
using System.IO;
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    // ReSharper disable once InconsistentNaming
    internal class CommandProvider
    {
        private readonly Version protocolVersion;
        private readonly Version deviceContractVersion;

        private uint multiPartId;
        private uint multiPartTotal;
        private uint multiPartIndex;

        private readonly uint opCode;
        private readonly bool hasLegacyParameterVersion;

        internal CommandProvider(Version protocolVersion, Version deviceContractVersion, uint multiPartId, uint multiPartTotal, uint multiPartIndex, uint opCode, bool hasLegacyParameterVersion)
        {
            this.protocolVersion = protocolVersion;
            this.deviceContractVersion = deviceContractVersion;

            MultiPartId = multiPartId;
            MultiPartTotal = multiPartTotal;
            MultiPartIndex = multiPartIndex;

            this.opCode = opCode;
            this.hasLegacyParameterVersion = hasLegacyParameterVersion;
        }

        /// <summary>
        /// Zero for id, total and index marks a single-body message; DomainDictionary only starts
        /// reassembly when MultiPartTotal is non-zero.
        /// </summary>
        internal CommandProvider(Version protocolVersion, Version deviceContractVersion, uint opCode, bool hasLegacyParameterVersion)
            : this(protocolVersion, deviceContractVersion, 0, 0, 0, opCode, hasLegacyParameterVersion)
        {
        }

        /// <summary>
        /// Reads the words in the order protocol version, optional device contract version,
        /// multi-part id, total, index and opcode, leaving the reader at the first body byte, which
        /// ParsePayload relies on to find the body.
        /// </summary>
        internal CommandProvider([NotNull] BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);

            protocolVersion = DialogLayout.AttachCondition(BinaryReaderHelpers.ReadUInt32BigEndian(reader));
            if (ProtocolVersioning.VersionHasDeviceContractVersioning(ProtocolVersion))
            {
                deviceContractVersion = DialogLayout.AttachCondition(BinaryReaderHelpers.ReadUInt32BigEndian(reader));
                hasLegacyParameterVersion = true;
            }
            else
            {
                // No word is read here and hasLegacyParameterVersion keeps its default of false,
                // so the header is one word shorter.
                deviceContractVersion = Version.None;
            }
            multiPartId = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            multiPartTotal = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            multiPartIndex = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            opCode = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }

        internal Version ProtocolVersion
        {
            get { return protocolVersion; }
        }

        internal Version DeviceContractVersion
        {
            get { return deviceContractVersion; }
        }

        /// <summary>
        /// Only the three multi-part values can change after construction; versions, opcode and the
        /// legacy flag are fixed.
        /// </summary>
        internal uint MultiPartId
        {
            get { return multiPartId; }
            set { multiPartId = value; }
        }

        internal uint MultiPartTotal
        {
            get { return multiPartTotal; }
            set { multiPartTotal = value; }
        }

        internal uint MultiPartIndex
        {
            get { return multiPartIndex; }
            set { multiPartIndex = value; }
        }

        internal uint OpCode
        {
            get { return opCode; }
        }

        internal bool HasLegacyParameterVersion
        {
            get { return hasLegacyParameterVersion; }
        }

        /// <summary>
        /// Yields the header words lazily in the same order the reading constructor consumes them;
        /// the device contract word appears only when HasLegacyParameterVersion is set.
        /// </summary>
        internal IEnumerable<uint> Fields
        {
            get
            {
                yield return DialogLayout.IncreaseAction(ProtocolVersion);
                if (HasLegacyParameterVersion)
                {
                    yield return DialogLayout.IncreaseAction(DeviceContractVersion);
                }
                yield return MultiPartId;
                yield return MultiPartTotal;
                yield return MultiPartIndex;
                yield return OpCode;
            }
        }

        /// <summary>
        /// Length in 32-bit words, matching the count Fields yields: six with the device contract
        /// word, five without.
        /// </summary>
        internal uint HeaderSize
        {
            get
            {
                if (HasLegacyParameterVersion)
                {
                    return 6u;
                }

                return 5u;
            }
        }
    }
}
