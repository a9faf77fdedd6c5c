using System.Collections.Generic;
using System.Linq;

namespace DanteFacade
{
	/// <summary>The requests handed to the native side and not yet answered, found again by their native id.</summary>
	public class RequestCollection<T> where T : Request
	{
		readonly Dictionary<long, T> m_requests = new Dictionary<long, T>();

		public uint Count
		{
			get { return (uint)m_requests.Count; }
		}

		/// <summary>A copy of the pending requests.</summary>
		public List<T> All
		{
			get { return m_requests.Values.ToList(); }
		}

		public void Add(T request)
		{
			m_requests[request.RequestId] = request;
		}

		public bool Remove(T request)
		{
			return m_requests.Remove(request.RequestId);
		}

		/// <summary>Takes out the request with the given native id; null when none is pending under it.</summary>
		public unsafe T Take(void* id)
		{
			long key = (long)id;
			if (!m_requests.TryGetValue(key, out T request)) return null;
			m_requests.Remove(key);
			return request;
		}

		public void Clear()
		{
			m_requests.Clear();
		}

		public override string ToString()
		{
			return m_requests.Count + " pending: " + string.Join(", ", m_requests.Values);
		}
	}
}
