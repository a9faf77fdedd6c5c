/*
 * Turns a received message into an Instruction by parsing its header and passing the remaining
 * bytes to the operation registered for the header's action id. Multi-part messages are buffered
 * per sender context in a dictionary, under a lock, until all their parts arrive. Null comes back
 * for a missing header, an unknown action, a failed decode or a still incomplete set of parts.
 */
using DanteFacade;
using DanteFacade.ConMon;
using WelveZo;
using PRIRORA.WelveZo.Operations;
using PRIRORA.WelveZo.Streaming;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace PRIRORA.WelveZo
{
    public struct MessagingPartProfile
    {
        public readonly bool FromMultiPart;
        public readonly bool IsFinalPart;
        public readonly UInt32 MultiPartId;

        internal MessagingPartProfile(MapiHeader mapiHeader)
        {
            FromMultiPart = mapiHeader.PartCount != 0;
            // With PartCount 3, index 2 is the final part. With PartCount 0, IsFinalPart stays
            // false because the message is not multi-part.
            IsFinalPart = FromMultiPart && mapiHeader.PartIndex == mapiHeader.PartCount - 1;
            MultiPartId = mapiHeader.MultiPartId;
        }
    }

    [Export]
    public class MessageDecomposer
    {
        private readonly OperationContainer operationContainer;

        private readonly Dictionary<ProjectContext, MultiPartSession> multiSessions =
            new Dictionary<ProjectContext, MultiPartSession>();

        [ImportingConstructor]
        private MessageDecomposer([Import(RequiredCreationPolicy = CreationPolicy.Shared)] OperationContainer operationContainer)
        {
            this.operationContainer = operationContainer;
        }

        internal Instruction DecomposeMessage(RxMessage message,
            ChannelType channelType, ChannelDirection direction)
        {
            MessagePayload payload = message.Body.Payload;
            MapiHeader mapiHeader;
            var byteEnumerator = MapiHeader.Parse(payload, out mapiHeader);
            // A payload too short for the header yields no header, so nothing is decoded.
            if (mapiHeader == null) return null;

            DeviceId deviceId = message.Head.SourceDeviceId;
            var partProfile = new MessagingPartProfile(mapiHeader);
            if (partProfile.FromMultiPart)
            {
                var session = new ProjectContext(partProfile.MultiPartId, deviceId, channelType, direction);
                return ProcessMultiPart(session, mapiHeader, byteEnumerator);
            }

            if (!operationContainer.TryGetOperation(mapiHeader.ActionId, out Operation operation)) return null;

            var args = operation.ProcessMessage(byteEnumerator);
            // Multi-part streams are not disposed here because the session holds them until
            // assembly.
            byteEnumerator.Dispose();
            if (args == null) return null;

            return new Instruction(deviceId, args);
        }

        private Instruction ProcessMultiPart(ProjectContext context, MapiHeader mapiHeader,
            ByteStream stream)
        {
            // An index at or past the count is rejected before any lookup, so bad parts never
            // create an empty session.
            if (mapiHeader.PartIndex >= mapiHeader.PartCount)
                return null;

            lock (multiSessions)
            {
                if (!multiSessions.TryGetValue(context, out MultiPartSession session))
                {
                    // A session is opened only for a known action id, so parts nobody can decode
                    // are not buffered.
                    if (!operationContainer.TryGetOperation(mapiHeader.ActionId, out Operation operation))
                        return null;

                    session = multiSessions[context] = new MultiPartSession(context);
                }

                session.AddPart(mapiHeader, stream);

                if (session.IsComplete)
                {
                    // Removing the session before decoding frees the entry even if lookup or
                    // decoding then fails.
                    multiSessions.Remove(context);

                    if (!operationContainer.TryGetOperation(mapiHeader.ActionId, out Operation operation))
                        return null;

                    return session.BuildInstruction(operation);
                }
            }

            return null;
        }
    }
}
