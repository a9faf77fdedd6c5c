/*
 * Captures the optional channel number and ownership domain that qualify a parameter, taken either
 * from ParameterData subclasses or from a big-endian stream, and gives them back as words. The
 * stream constructor reads the channel first and then the domain, and Words emits them in that
 * same order, which keeps encoding and decoding aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DanteFacade.ConMon;
using WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    public class ParameterDereferencer
    {
        private readonly Nullable<uint> channelNumber;
        private readonly Domain ownershipDomain;

        public ParameterDereferencer(ParameterData parameterData)
        {
            ParameterChannelData channelData;

            // Only ParameterChannelData with a channel set contributes a channel; any other data
            // leaves it null.
            if (null != (channelData = parameterData as ParameterChannelData))
            {
                if (channelData.Channel.HasValue)
                {
                    channelNumber = channelData.Channel.Value;
                }
            }

            OwnershipDomainData domainData;

            // The domain comes only from OwnershipDomainData; any other data type leaves it null.
            if (null != (domainData = parameterData as OwnershipDomainData))
            {
                ownershipDomain = domainData.Domain;
            }
        }

        public ParameterDereferencer(BinaryReader reader, ParameterId parameterId)
        {
            PriroraAssert.Assert(null != reader);

            // The parameter ID, not the stream, decides which parts are present, so the writer and
            // the reader must use the same ID.
            if (ParameterIdHelpers.IsDereferencedByChannel(parameterId))
            {
                channelNumber = reader.ReadUInt32BigEndian();
            }

            if (ParameterIdHelpers.IsDereferencedByOwnershipDomain(parameterId))
            {
                ownershipDomain = DomainSerializer.Decode(reader);
            }
        }

        public Nullable<uint> ChannelNumber
        {
            get { return channelNumber; }
        }

        public Domain OwnershipDomain
        {
            get { return ownershipDomain; }
        }

        internal IEnumerable<uint> Words
        {
            get
            {
                // Example: channel 2 with no domain yields the single word 2.
                if (ChannelNumber.HasValue)
                {
                    yield return ChannelNumber.Value;
                }

                if (null != OwnershipDomain)
                {
                    foreach (uint word in DomainSerializer.Encode(OwnershipDomain))
                    {
                        yield return word;
                    }
                }
            }
        }
    }
}
