using System.Collections.Generic;
using System.Linq;

namespace WelveZo.Implementation
{
   internal class MultiPartMessage
   {
      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="multiPartId">The ID of the multi-part message</param>
      /// <param name="multiPartTotal">The total number of multi-part messages</param>
      internal MultiPartMessage(uint multiPartId, uint multiPartTotal)
      {
         MultiPartId = multiPartId;
         Bodies = new IEnumerable<byte>[multiPartTotal];
      }

      /// <summary>
      /// Get the ID of the multi-part message.
      /// </summary>
      internal uint MultiPartId { get; }

      /// <summary>
      /// The bodies of each message in the set as a byte array.
      /// </summary>
      internal IEnumerable<byte>[] Bodies { get; }

      /// <summary>
      /// Whether the codec received every piece of multipart message and is ready to build the entire thing
      /// </summary>
      internal bool IsComplete => Bodies.All(body => body != null);

      /// <summary>
      /// Update the message body received at the provided index of the multi-part message set.
      /// </summary>
      internal void SetBody(uint index, IEnumerable<byte> bytes)
      {
         if (index < (uint)Bodies.Length && Bodies[index] == null)
         {
            Bodies[index] = bytes;
         }
      }
   }
}
