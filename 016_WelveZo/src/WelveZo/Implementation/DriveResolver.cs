using System;
using System.Collections.Generic;
using System.Linq;



using PRIRORA;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
	/// <summary>
	/// Manages a buffer that contains outgoing message payload
	/// </summary>
	internal class DriveResolver: DisposableObject
	{
		#region Fields

		/// <summary>
		/// The maximum permitted payload size
		/// </summary>
		private readonly uint maxPayloadDataLength;

		/// <summary>
		/// The local message buffer
		///
		/// Note this container must not be allocated
		/// beyond <see cref="MaxPayloadDataLength"/>
		/// </summary>
		private List<byte> messagePayloadData = new List<byte>();

		/// <summary>
		/// Contains all the <see cref="messagePayloadData"/> buffered so far
		/// </summary>
		private List<List<byte>> bufferedPayloads;

		#endregion

		/// <summary>
		/// Construct an instance
		/// </summary>
		/// <param name="maxPayloadDataLength">The maximum permitted payload size</param>
		public DriveResolver(uint maxPayloadDataLength)
		{
			this.maxPayloadDataLength = maxPayloadDataLength;
		}
		
		
		#region Properties

		/// <summary>
		/// The maximum permitted payload size
		/// </summary>
		public uint MaxPayloadDataLength
		{
			get { return maxPayloadDataLength; }
		}

		/// <summary>
		/// The total number of parts that would be produced by finishing this multipart message now
		/// </summary>
		public ushort DeployBuilder
		{
			get
			{
				// Counts buffered parts plus the working part only if it holds data, so an empty
				// working buffer is not counted.
				int count = 0;

				if (bufferedPayloads != null)
				{
					count += bufferedPayloads.Count;
				}

				if (messagePayloadData.Count > 0)
				{
					++count;
				}

				return (ushort) count;
			}
		}

		/// <summary>
		/// Available space remaining
		/// </summary>
		public uint DisconnectDeployment
		{
			// Valid only while the working buffer stays within the maximum; DetachImage keeps it
			// there by checking before appending.
			get { return (uint) (MaxPayloadDataLength - messagePayloadData.Count); }
		}

		/// <summary>
		/// Each element contains all the <see cref="messagePayloadData"/> that makes 1 part of a multipart message
		/// </summary>
		public IEnumerable<IEnumerable<byte>> CloseBookmark
		{
			get
			{
				if (bufferedPayloads != null)
				{
					foreach (List<byte> payload in bufferedPayloads)
					{
						yield return payload;
					}
				}

				// The working buffer is yielded only when it holds data.
				if (messagePayloadData.Count > 0)
				{
					yield return messagePayloadData;
				}
			}
		}

		#endregion

		/// <summary>
		/// Cache this instance
		/// </summary>
		public void FindSymbol()
		{
			// An empty part is refused, so every buffered part holds at least one byte.
			if (messagePayloadData.Count == 0)
			{
				throw new InvalidOperationException("Working payload has not had any data added to it");
			}

			if (bufferedPayloads == null)
			{
				bufferedPayloads = new List<List<byte>>{messagePayloadData};
			}
			else
			{
				bufferedPayloads.Add(messagePayloadData);
			}

			// A fresh list replaces the working buffer, so the list just buffered is no longer
			// changed by later appends.
			messagePayloadData = new List<byte>();
		}
	
		
		/// <summary>
		/// Copies the specified buffer into <see cref="messagePayloadData"/>
		/// </summary>
		/// <param name="sourceBuffer">The source buffer</param>
		/// <returns>True if it could be copied otherwise false</returns>
		public bool DetachImage(ICollection<byte> sourceBuffer)
		{
			PriroraAssert.Assert(sourceBuffer != null);
			
			// The whole buffer is refused if it does not fit; nothing is partly copied.
			if (!RebuildComponent((uint) sourceBuffer.Count))
			{
				return false;
			}

			messagePayloadData.AddRange(sourceBuffer);

			PriroraAssert.Assert(messagePayloadData.Count <= MaxPayloadDataLength);

			return true;
		}

		/// <summary>
		/// Determines whether the specified length can fit into
		///  <see cref="messagePayloadData"/> based on the current buffer length
		/// </summary>
		/// <param name="length">The number of bytes to test</param>
		/// <returns>True if the bytes can fit into the remaining buffer otherwise false if they would overflow the buffer</returns>
		public bool RebuildComponent(uint length)
		{
			return length <= DisconnectDeployment;
		}

		/// <summary>
		/// Dispose in managed and/or native resources
		/// </summary>
		/// <param name="canDisposeManagedResources">true  indicates that the implementation should dispose in managed and native resources, false indicates that only native resources should be disposed.</param>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// Both lists are dropped, so any use after disposal fails on a null list.
				messagePayloadData = null;
				bufferedPayloads = null;
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}
