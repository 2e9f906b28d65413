/*
 * Enumerator state for a multi-container join. m_Handle points at the current native key and
 * m_arrTargets holds the matched targets. Current and Entry give null or an empty entry while no
 * position is set, whereas Key wraps the handle without that check.
 */
using System;
using System.Collections;
using VNPI;
namespace Caldezo.Runtime {
	internal partial class MultiJoinEnumerator : InstanceDiaphragm, IDictionaryEnumerator {
		internal uint m_Count;
		internal unsafe void* m_Handle;
		internal ObjectHandle[] m_arrTargets;

		internal unsafe MultiJoinEnumerator(IReference reference, bool exclusive, uint count)
			: base(reference, exclusive) {
			m_Count = count;
			m_Handle = null;
			m_arrTargets = null;
		}


		public override unsafe object Current {
			get {
				if(m_Handle==null) return null;

				IntPtr ptr = new IntPtr(m_Handle);
				ObjectHandle h = new ObjectHandle(ptr);
				// Key is a handle over m_Handle and Value is the m_arrTargets array itself.
				DictionaryEntry e = new DictionaryEntry(h, m_arrTargets);
				return e;
			}
		}
		public override unsafe DictionaryEntry Entry {
			get {
				if(m_Handle==null) {
					DictionaryEntry pe = new DictionaryEntry(null, null);
					return pe;
				}

				IntPtr ptr = new IntPtr(m_Handle);
				ObjectHandle h = new ObjectHandle(ptr);
				DictionaryEntry e = new DictionaryEntry(h, m_arrTargets);
				return e;
			}
		}

		public override unsafe object Key {
			get {
				IntPtr ptr = new IntPtr(m_Handle);
				ObjectHandle h = new ObjectHandle(ptr);
				return h;
			}
		}

		public override object Value => m_arrTargets;

	}
}
