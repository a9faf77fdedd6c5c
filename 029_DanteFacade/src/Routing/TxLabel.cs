/*
 * Owns a native dr_txlabel_t handle that is tracked in a static registry by its Id. Disposing
 * calls Invalidate, which deregisters and deletes the handle and then resets the Id to NullId, so
 * later calls return false.
 */
using System;
using System.Runtime.InteropServices;

namespace DanteFacade.Routing
{
	public class TxLabel : IDisposable
	{
		internal struct Id
		{
			private unsafe dr_txlabel_t* m_value;
			public unsafe Id(dr_txlabel_t* value)
			{
				m_value = value;
			}
			public unsafe dr_txlabel_t* Value
			{
				get
				{
					return m_value;
				}
			}
		}

		internal static Id NullId;

		internal static TxLabelRegistry Instances;

		private Id m_id;

		private string m_name;

		private void Destroy()
		{
			Invalidate();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe bool Invalidate()
		{
			if (m_id.Value == null)
			{
				return false;
			}
			if (!TxLabel.Instances.Deregister(m_id))
			{
				throw new InvalidOperationException("Failed to deregister TxLabel instance upon invalidation.");
			}
			dr_txlabel_t* value = m_id.Value;
			if (value == null)
			{
				throw new ArgumentNullException("handle");
			}
			Module1.delete(value);
			m_id = TxLabel.NullId;
			return true;
		}

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		internal Id GetId()
		{
			return m_id;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Destroy();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		static unsafe TxLabel()
		{
			// NullId wraps a null pointer, which Invalidate treats as "no handle".
			Id id = new Id(null);
			Id id2 = (NullId = id);
			Instances = new TxLabelRegistry();
		}
	}
}
