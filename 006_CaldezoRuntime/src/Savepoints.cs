using Caldezo.Diagnostics;
using VNPI;

namespace Caldezo.Runtime {
	internal class Savepoints : ISavepoints {
		DomainConnector m_DomainConnector;

		internal Savepoints(DomainConnector domain) {
			m_DomainConnector = domain;
		}

		public virtual unsafe int Count {
			get {
				// Attach and detach are paired in try/finally so the kernel object is released
				// even if the read throws.
				_s_root_GenericObject* p_MemObject = ((LiquidReference)m_DomainConnector).AttachObject();
				try {
					// The savepoint count is read as an int at byte offset 36 of the kernel
					// object.
					return *(int*)((byte*)p_MemObject + 36);
				}
				finally {
					((LiquidReference)m_DomainConnector).DetachObject(p_MemObject);
				}
			}
		}
	}
}
