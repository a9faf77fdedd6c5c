/*
 * Pairs a multi-part message id with its total part count. None, with both zero, marks a message
 * that is not split.
 */
namespace PRIRORA.WelveZo.Operations
{
    public struct MultiPartMessagingId
    {
        public readonly uint Id;
        public readonly uint Total;

        public MultiPartMessagingId(uint id, uint total)
        {
            this = new MultiPartMessagingId();
            Id = id;
            Total = total;
        }

        public static readonly MultiPartMessagingId None = new MultiPartMessagingId(0, 0);
    }
}
