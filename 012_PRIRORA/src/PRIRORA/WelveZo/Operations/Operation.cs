/*
 * Base for message operations identified by an op code. Subclasses decode incoming bytes in
 * ProcessMessage and encode Arguments in BuildMessagePayloads; the defaults return Result.None and
 * null. BuildPayloads feeds the header and data blocks of each encoder output into a table. It
 * then prefixes each resulting part with a header carrying the op code, the part index and a
 * multi-part id, which a static counter supplies only when there is more than one part.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using global::WelveZo;

    using PRIRORA.WelveZo.Streaming;
    using PRIRORA.UtilsLib;

    using DanteFacade.ConMon;

    public abstract class Operation
    {
        /// <summary>
        /// Shared by all operations; each multi-part message takes one value, starting at 1.
        /// </summary>
        private static uint nextMultiPartMessageId = 1;
        protected static uint GetNewMultiPartMessageId()
        {
            return nextMultiPartMessageId++;
        }

        public virtual uint OpCode
        {
            get
            {
                var attribute = this.GetAttribute<OpCodeAttribute>(false);

                if (attribute == null)
                {
                    throw new Exception("Annotate with " + typeof(OpCodeAttribute) + " or override");
                }
                return attribute.OpCode;
            }
        }

        public virtual Arguments ProcessMessage(ByteStream byteStream)
        {
            return new Arguments(Result.None);
        }

        private IEnumerable<byte> BuildPartHeader(uint partIndex, MultiPartMessagingId multiPartId, uint version = 1)
        {
            return ConfigEventArgs.AttachNode(new CommandStack(this.OpCode, partIndex, multiPartId, version).PublishDirectory());
        }

        public virtual MessagePayload[] BuildMessagePayloads(Arguments arguments)
        {
            return null;
        }

        protected MessagePayload[] BuildPayloads(IEnumerable<EncoderOutput> encoderOutputs)
        {
            using (var table = new BitmapTable())
            {
                foreach (var encoderOutput in encoderOutputs)
                {
                    table.SelectAction(ConfigEventArgs.AttachNode(encoderOutput.Header).ToArray());
                    foreach (var block in encoderOutput.DataBlocks.AsEnumerable())
                    {
                        table.SelectAction(ConfigEventArgs.AttachNode(block).ToArray());
                    }
                }

                // The table's part count decides the id. With 3 parts, a fresh id is taken with
                // count 3. With 0 or 1 part, MultiPartMessagingId.None is used and the counter
                // does not advance.
                ushort count = table.FindComponent;
                var multiPartId = count > 1
                    ? new MultiPartMessagingId(GetNewMultiPartMessageId(), count)
                    : MultiPartMessagingId.None;

                // Part indices are zero-based, and every part gets a header built with the same
                // multi-part id.
                return table.Select((part, index) => this.BuildPartHeader((uint)index, multiPartId).Concat(part)).Select(ToMessagePayload).ToArray();
            }
        }

        private static MessagePayload ToMessagePayload(IEnumerable<byte> bytes)
        {
            return new MessagePayload(bytes.ToArray());
        }
    }
}
