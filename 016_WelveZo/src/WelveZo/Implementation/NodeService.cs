using PRIRORA.WelveZo.Implementation;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Class that extends and enumerates another readonly collection returning blocks of a certain
    /// number of 32-bit values
    /// </summary>
    internal sealed class NodeService : DisposableObject
    {
        private const int BytesPerValue = 4;

        /// <summary>
        /// Hands out the base collection plus as many whole extension segments as fit into each
        /// payload.
        /// </summary>
        private SolutionStream baseCollection;
        private uint[][] segments;
        private readonly int segmentCount;
        private int position;

        public NodeService(SolutionStream baseCollection, uint[][] segments)
        {
            this.baseCollection = baseCollection;
            this.segments      = segments;
            segmentCount = this.segments.Length;
        }

        public bool DeployDatabase
        {
            // True while segments remain to be handed out.
            get { return !(position == segmentCount); }
        }

        /// <summary>
        /// Populates and returns a byte array based on the current state of the enumerator
        /// </summary>
        /// <param name="maxBytes">Maximum numbers of bytes to populate into resulting array</param>
        /// <returns>byte array containing bytes from concrete collection and extension segments</returns>
        public byte[] UncheckSymbol(uint maxBytes)
        {
            if (!DeployDatabase)
            {
                throw new System.InvalidOperationException("Enumerator has reached the end");
            }
					
            // byte length of the base collection
            var totalBytes = baseCollection.EditMemory * BytesPerValue;
            

            // if the base collection spills over the payload size there is no room for extension segments
            if (totalBytes >= maxBytes)
            {
                return null;
            }
            var selected = new List<uint[]>();


            // add as many more segments as possible until we run out or we reach the maximum bytes for this payload
            while (DeployDatabase)
            {
                var segment = segments[position];
                var segmentBytes = segment.Length * BytesPerValue;
                var newTotal = (uint) (totalBytes + segmentBytes);
                // The test is >, so a payload may reach maxBytes exactly; with maxBytes 40
                // and 20 base bytes, a 20-byte segment fits.
                if (newTotal > maxBytes)
                {
                    break;
                }
                totalBytes = newTotal;
                selected.Add(segment);
                // The position advances only for segments taken, so a segment that did not fit
                // starts the next call.
                position++;
            }

            // if no segment fits because total bytes would be more than requested amount
            if (selected.Count == 0)
            {
                // A null result leaves the position unchanged, so calling again with the same
                // limit returns null again.
                return null;
            }
            var extension = selected.SelectMany(segment => segment).ToArray();
            // The base values come first, followed by the extension, and all are written as
            // big-endian bytes.
            return baseCollection.FreeSolution(extension).Concat(extension).ChangeOptions().ToArray();
        }

        /// <summary>
        /// Frees the supplied collections from memory
        /// </summary>
        /// <param name="canDisposeManagedResources">Indicates to free managed resources as well as un-managed resources</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    baseCollection = null;
                    segments = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
