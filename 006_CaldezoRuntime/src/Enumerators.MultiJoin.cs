using System;
using System.Collections;
using VNPI;

namespace Caldezo.Runtime {
	public partial class Enumerators {
		/// <summary>
		/// Walks the keys of the containers together; the iterator class tells union from intersection.
		/// </summary>
		internal static unsafe IDictionaryEnumerator CreateMultiJoinEnumerator(_s_itbl_GenericObject* iterator, IContainer[] containers) {
			MultiJoinEnumerator enumerator = new MultiJoinEnumerator(null, false, (uint)containers.Length);
			enumerator.m_Containers = new KernelObject[containers.Length];
			for(int i = 0; i < containers.Length; i++) enumerator.m_Containers[i] = NativeWarden.KernelOf(containers[i]);
			enumerator.m_Inner = iterator == VFInnerIterator.ItblPtr;
			return enumerator;
		}
	}
}
