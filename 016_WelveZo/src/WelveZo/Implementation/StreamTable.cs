/*
 * Holds the fixed header at the start of a message payload as big-endian 32-bit words: protocol
 * version, an optional device contract version, multipart id, total and index, and opcode. The
 * reader constructor parses these words in that order, and HeaderWords yields them in the same
 * order, with HeaderWordCount giving how many there are. The other constructors build a header
 * directly, the shorter one for a single-part message.
 */
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed. Suppression is OK here.")]
    internal class StreamTable
    {
        private readonly Version internalVersion;
        private readonly Version deviceContractVersion;
        private uint transactionId;
        private uint totalParts;
        private uint partIndex;
        private readonly uint opCode;
        /// <summary>
        /// True when the header carries the device contract version word; the reader constructor
        /// sets it from the protocol version.
        /// </summary>
        private readonly bool deprecatedParameterVersion;

        internal StreamTable(
            Version protocolVersion,
            Version deviceContractVersion,
            uint transactionId,
            uint totalParts,
            uint partIndex,
            uint opCode,
            bool hasLegacyParameterVersion)
        {
            this.internalVersion = protocolVersion;
            this.deviceContractVersion = deviceContractVersion;
            this.MultiPartId = transactionId;
            this.MultiPartTotal = totalParts;
            this.MultiPartIndex = partIndex;
            this.opCode = opCode;
            this.deprecatedParameterVersion = hasLegacyParameterVersion;
        }

        /// <summary>
        /// Passes 0 for id, total and index, which HandlePayload reads as a single-part message.
        /// </summary>
        internal StreamTable(Version protocolVersion, Version deviceContractVersion, uint opCode, bool hasLegacyParameterVersion)
            : this(protocolVersion, deviceContractVersion, 0, 0, 0, opCode, hasLegacyParameterVersion)
        { }

        internal StreamTable(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);

            // The first word is the protocol version, and it decides whether a device contract
            // version word follows.
            this.internalVersion = ComponentResolver.SplitClient(reader.ReadUInt32BigEndian());
            bool includesDeviceContractVersion = ProtocolVersioning.VersionHasDeviceContractVersioning(this.ProtocolVersion);
            this.deprecatedParameterVersion = includesDeviceContractVersion;
            // Version.None is kept when the protocol version has no device contract word.
            this.deviceContractVersion = Version.None;
            if (includesDeviceContractVersion)
            {
                this.deviceContractVersion = ComponentResolver.SplitClient(reader.ReadUInt32BigEndian());
            }

            // The remaining words come in fixed order: multipart id, total, index, then opcode.
            this.MultiPartId = (uint)reader.ReadUInt32BigEndian();
            this.MultiPartTotal = (uint)reader.ReadUInt32BigEndian();
            this.MultiPartIndex = (uint)reader.ReadUInt32BigEndian();
            this.opCode = (uint)reader.ReadUInt32BigEndian();
        }

        internal Version ProtocolVersion
        {
            get { return this.internalVersion; }
        }

        internal Version DeviceContractVersion
        {
            get { return this.deviceContractVersion; }
        }

        /// <summary>
        /// The multipart fields have setters, unlike the others, so they can be changed after
        /// construction.
        /// </summary>
        internal uint MultiPartId
        {
            get { return this.transactionId; }
            set { this.transactionId = value; }
        }

        internal uint MultiPartTotal
        {
            get { return this.totalParts; }
            set { this.totalParts = value; }
        }

        internal uint MultiPartIndex
        {
            get { return this.partIndex; }
            set { this.partIndex = value; }
        }

        internal uint OpCode
        {
            get { return this.opCode; }
        }

        internal bool HasLegacyParameterVersion
        {
            get { return this.deprecatedParameterVersion; }
        }

        /// <summary>
        /// Matches the number of words HeaderWords yields: 5, or 6 when the device contract version
        /// is included.
        /// </summary>
        internal uint HeaderWordCount
        {
            get
            {
                if (!this.HasLegacyParameterVersion)
                {
                    return 5;
                }
                else
                {
                    return 6;
                }
            }
        }

        /// <summary>
        /// Yields words in the order the reader constructor reads them, turning each version back
        /// into a word with ComponentResolver.SplitToolbox.
        /// </summary>
        internal IEnumerable<uint> HeaderWords
        {
            get
            {
                yield return ComponentResolver.SplitToolbox(this.ProtocolVersion);
                if (this.HasLegacyParameterVersion)
                {
                    yield return ComponentResolver.SplitToolbox(this.DeviceContractVersion);
                }

                yield return this.MultiPartId;
                yield return this.MultiPartTotal;
                yield return this.MultiPartIndex;
                yield return this.OpCode;
            }
        }
    }
}
