/*
 * Splits outgoing data into payloads of at most MaxPayloadDataLength bytes. Callers add whole
 * chunks to the working payload with UncheckMenuItem, which refuses any chunk that would not fit.
 * OpenRegistry then closes that payload and starts a new one. ExitQueue yields the closed payloads
 * in order, followed by the working payload if it holds data.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
	internal class DockingPaneContext : DisposableObject
	{
		/// <summary>
		/// Created on the first OpenRegistry call, so it stays null while only one payload exists.
		/// </summary>
		private List<List<byte>> completedPayloads;
		private readonly uint maxPayloadDataLength;
		private List<byte> workingPayload = new List<byte>();

		public DockingPaneContext(uint maxPayloadDataLength)
        {
            this.maxPayloadDataLength = maxPayloadDataLength;
        }

		public uint MaxPayloadDataLength
		{
			get
            {
                return maxPayloadDataLength;
            }
		}

		public ushort HideResource
		{
			get
			{
				var count = 0;
				if( completedPayloads != null )
				{
					count += completedPayloads.Count;
				}
				if( workingPayload.Count > 0 )
				{
					count++;
				}
				// Closed payloads are counted, plus the working payload only if it is non-empty.
				return ( ushort ) count;
			}
		}

		public uint AttachOutline
		{
			get
            {
                return MaxPayloadDataLength - (uint)workingPayload.Count;
            }
		}

		public IEnumerable<IEnumerable<byte>> ExitQueue
		{
			get
			{
				if (completedPayloads != null)
				{
					foreach (var bytes in completedPayloads)
					{
						yield return bytes;
					}
				}
                // The working payload is yielded last, only when it holds data.
                if (workingPayload.Count > 0)
                {
                    yield return workingPayload;
                }
			}
		}

		public void OpenRegistry()
		{
			if (workingPayload.Count == 0)
			{
				throw new System.InvalidOperationException("Working payload has not had any data added to it");
			}
			if (completedPayloads == null)
			{
				completedPayloads = new List<List<byte>> { workingPayload };
			}
			else
			{
				completedPayloads.Add(workingPayload);
			}
            workingPayload = new List<byte>();
		}

		public bool UncheckMenuItem(System.Collections.Generic.ICollection<byte> data)
		{
		    PriroraAssert.Assert(data != null);
			// A chunk is never split. With a limit of 10 and 7 bytes already held, only 3 remain,
			// so a 4-byte chunk returns false and leaves the payload unchanged.
			if (!ResolveAssembly((uint) data.Count))
			{
				return false;
			}
		    workingPayload.AddRange(data);
		    PriroraAssert.Assert((workingPayload.Count <= MaxPayloadDataLength));
		    return true;
		}

	    public bool ResolveAssembly(uint length)
	    {
	        return length <= AttachOutline;
	    }

	    protected override void Dispose(bool canDisposeManagedResources)
	    {
	        try
	        {
                workingPayload = null;
	            completedPayloads = null;
	        }
	        finally
	        {
	            base.Dispose(canDisposeManagedResources);
	        }
	    }
	}
}
