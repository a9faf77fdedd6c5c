using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using PRIRORA.WelveZo;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// A stream of bytes that keeps track of its position.
    /// </summary>
    public sealed class ByteStream : DataStream<byte>
    {
        public ByteStream(IEnumerable<byte> bytes, uint length)
            : base(bytes, length)
        { }

        public ByteStream(ByteStream other)
            : base(other)
        { }

        public ByteStream(IEnumerable<ByteStream> orderedStreams)
            : base(orderedStreams)
        { }
    }

    /// <summary>
    /// Template utility class for a common pattern whereby enumeration
    /// can occur partway through a stream
    /// of other enumerations without enumeration of previous streams
    /// </summary>
    /// <remarks>
    /// The position within the stream is counted through enumeration so
    /// any use of a data stream beyond the end of the last valid position
    /// will violate format specifications.
    /// </remarks>
    /// <typeparam name="T">A type to enumerate over</typeparam>
    public class DataStream<T> : IEnumerator<T>
    {
        private IEnumerable<T> data;
        private IEnumerator<T> dataEnumerator;
        private readonly uint length;
        private uint position;

        public DataStream(IEnumerable<T> data, uint length)
        {
            this.data = data;
            dataEnumerator = this.data.GetEnumerator();
            this.length = length;
        }

        /// <summary>
        /// A copy gets a fresh enumerator that is moved forward to the other stream's position, so
        /// reading from one never moves the other.
        /// </summary>
        public DataStream(DataStream<T> other)
        {
            if (other.data == null)
                throw new ObjectDisposedException("other");

            data = other.data;
            dataEnumerator = data.GetEnumerator();
            length = other.length;

            // This loop needs the data to hold at least the other's position in items, or it never
            // stops.
            while (Position != other.Position)
                MoveNext();
        }

        /// <summary>
        /// Only what each stream has left unread is joined into one array, and the result starts at
        /// position 0.
        /// </summary>
        public DataStream(IEnumerable<DataStream<T>> orderedStreams)
        {
            T[] combined = orderedStreams.SelectMany(stream => stream.RemainingData).ToArray();

            data = combined;
            dataEnumerator = data.GetEnumerator();
            length = (uint)combined.Length;
        }

        private IEnumerable<T> RemainingData
        {
            get
            {
                // Skipping from the start re-enumerates the data; the length cap leaves out
                // anything past the stated length.
                return data.Skip((int)Position).Take((int)(length - Position));
            }
        }

        public bool ReachedEnd
        {
            get
            {
                return position == length;
            }
        }

        /// <summary>
        /// Gets the position.
        /// <para> NOTE: Position changes in this object are only triggered by a MoveNext(). </para>
        /// </summary>
        public uint Position
        {
            get
            {
                return position;
            }

            private set
            {
                position = value;
            }
        }

        public bool MoveNext()
        {
            if (dataEnumerator == null)
            {
                throw new ObjectDisposedException(typeof(DataStream<T>).ToString());
            }

            // The stated length is a hard stop even when the underlying data holds more items.
            if (ReachedEnd)
            {
                return false;
            }

            bool moved = dataEnumerator.MoveNext();

            if (moved)
            {
                // The position moves only after a successful step, so it always equals the number
                // of items consumed.
                Position++;
            }

            return moved;
        }

        public void Reset()
        {
            if (dataEnumerator == null)
            {
                throw new ObjectDisposedException(typeof(DataStream<T>).ToString());
            }

            dataEnumerator.Reset();
            Position = 0;
        }

        public T Current
        {
            get
            {
                if (dataEnumerator == null)
                {
                    throw new ObjectDisposedException(typeof(DataStream<T>).ToString());
                }

                return dataEnumerator.Current;
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Once disposed, MoveNext, Reset and Current throw, and a disposed stream cannot be
        /// copied.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                data = null;
                dataEnumerator = null;
            }
        }
    }
}
