/*
 * Wraps a sequence as a forward-only enumerator that stops after a declared length, whichever
 * comes first of that length or the source's own end. Position counts each element actually read
 * and drives ReachedEnd. The copy constructor opens a fresh enumerator on the same source and
 * replays it to the other stream's position. The combining constructor copies each stream's unread
 * elements into one array. After Dispose, MoveNext, Reset and Current throw
 * ObjectDisposedException, and copying throws too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib.Composition;

namespace PRIRORA.WelveZo.Streaming
{
    public class DataStream<T> : EphemeralObject, IEnumerator<T>, IEnumerator
    {
        #region Member Variables

        private IEnumerable<T> source;
        private IEnumerator<T> sourceEnumerator;
        /// <summary>
        /// Caps reading independently of the source's size, so a longer source is cut off at this
        /// count.
        /// </summary>
        private readonly uint totalLength;
        /// <summary>
        /// Stays 0 until the first successful MoveNext.
        /// </summary>
        private uint position;

        #endregion

        #region Constructors

        public DataStream(IEnumerable<T> data, uint length)
        {
            source = data;
            // The enumerator is created once here, but Remaining and copies enumerate source again
            // from its start.
            sourceEnumerator = source.GetEnumerator();
            totalLength = length;
        }

        // used so that the decoder can do the checksum check then decode
        public DataStream(DataStream<T> other)
        {
            if (other.source == null)
                throw new ObjectDisposedException("other");

            source = other.source;
            // A separate enumerator lets the copy advance without moving other.
            sourceEnumerator = source.GetEnumerator();
            totalLength = other.totalLength;

            // Replays from the start; if other is at position 3, this makes three MoveNext calls.
            while (Position != other.Position)
                MoveNext();
        }

        public DataStream(IEnumerable<DataStream<T>> orderedStreams)
        {
            // note that we evaluate it here because LINQ is wasteful and re-evaluates each time orderedStreams is evaluated,
            // but we must evaluate it to do compare positions
            var data = orderedStreams.SelectMany(GetRemaining).ToArray();
            // The array holds each stream's elements from its Position up to its length, in order,
            // so a stream at 2 of 5 followed by one at 0 of 3 gives 6 elements, starting at
            // position 0.
            source = data;
            sourceEnumerator = source.GetEnumerator();
            totalLength = (uint) data.Length;
        }

        #endregion

        #region Properties

        private IEnumerable<T> Remaining
        {
            // Works on source rather than the live enumerator; with Position 2 and length 5 it
            // yields elements 2, 3 and 4.
            get { return source.Skip((int) Position).Take((int) (totalLength - Position)); }
        }

        /// <summary>
        ///     Returns true once as many values as the declared length have been read; false otherwise.
        /// </summary>
        public bool ReachedEnd
        {
            get { return Position == totalLength; }
        }

        public uint Position
        {
            get { return position; }
            private set { position = value; }
        }

        #endregion

        #region Methods

        public bool MoveNext()
        {
            if (sourceEnumerator == null)
                throw new ObjectDisposedException(typeof (DataStream<T>).ToString());

            // Stops at the declared length even when the source has more elements.
            if (ReachedEnd)
                return false;

            var res = sourceEnumerator.MoveNext();

            // Position rises only on a successful move, so a source shorter than the declared
            // length never reaches ReachedEnd.
            if (res)
                Position++;

            return res;
        }

        public void Reset()
        {
            if (sourceEnumerator == null)
                throw new ObjectDisposedException(typeof (DataStream<T>).ToString());

            sourceEnumerator.Reset();
            // Zeroed only after the inner Reset returns, so if that throws, Position is left
            // unchanged.
            Position = 0;
        }

        public T Current
        {
            get
            {
                if (sourceEnumerator == null)
                    throw new ObjectDisposedException(typeof (DataStream<T>).ToString());

                return sourceEnumerator.Current;
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }


        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    source = null;
                    // Clearing these fields is what makes the other members and the copy
                    // constructor report disposal.
                    sourceEnumerator = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


        /// <summary>
        /// Static so it can be passed to SelectMany while still reaching each stream's private
        /// Remaining.
        /// </summary>
        private static IEnumerable<T> GetRemaining(DataStream<T> stream)
        {
            return stream.Remaining;
        }

        #endregion
    }

    /// <summary>
    ///     A coordinator used for byte-based serialization and deserialization.
    /// </summary>
    public sealed class ByteStream : DataStream<byte>
    {
        #region Constructors

        public ByteStream(IEnumerable<byte> bytes, uint length) : base(bytes, length)
        {
        }

        public ByteStream(ByteStream other) : base(other)
        {
        }

        public ByteStream(IEnumerable<ByteStream> orderedStreams) : base(orderedStreams)
        {
        }

        #endregion
    }
}
