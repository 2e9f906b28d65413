/*
 * Joins the maps of several containers by key. The first MoveNext builds the sorted key list, and
 * each later call sets the current key and each container's target.
 */
using System;
using System.Collections.Generic;
using VNPI;
namespace Caldezo.Runtime {
	internal partial class MultiJoinEnumerator {
		internal KernelObject[] m_Containers;
		internal bool m_Inner;
		int[] m_Keys;
		int m_Index = -1;

		/// <summary>
		/// Keys in order; the value has the handle each container maps the key to, or Null.
		/// </summary>
		public unsafe bool MoveNext() {
			// The keys are built on the first step, or on the first step after Reset, from the
			// maps as they are at that moment.
			if(m_Keys == null) {
				SortedDictionary<int, int> seen = new SortedDictionary<int, int>();
				foreach(KernelObject container in m_Containers)
					foreach(int key in container.Map.Keys) {
						int n;
						seen.TryGetValue(key, out n);
						// This counts the containers holding the key, since TryGetValue leaves n
						// at 0 for a new key.
						seen[key] = n + 1;
					}
				List<int> keys = new List<int>();
				foreach(KeyValuePair<int, int> pair in seen)
					if(!m_Inner || pair.Value == m_Containers.Length) keys.Add(pair.Key);
				m_Keys = keys.ToArray();
			}
			if(++m_Index >= m_Keys.Length) {
				m_Handle = null;
				m_arrTargets = null;
				return false;
			}
			int current = m_Keys[m_Index];
			m_Handle = (void*)current;
			m_arrTargets = new ObjectHandle[m_Count];
			for(int i = 0; i < m_Containers.Length; i++) {
				int target;
				// A container without the key gets Null, which can happen only in union mode.
				m_arrTargets[i] = m_Containers[i].Map.TryGetValue(current, out target) ? new ObjectHandle(target) : ObjectHandle.Null;
			}
			return true;
		}

		public unsafe void Reset() {
			m_Keys = null;
			m_Index = -1;
			m_Handle = null;
			m_arrTargets = null;
		}
	}
}
