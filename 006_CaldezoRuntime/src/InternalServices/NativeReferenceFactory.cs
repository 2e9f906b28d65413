/*
 * Public static entry points that wrap native object pointers in reference objects, either from a
 * class table and root slot or from a root object.
 */
using VNPI;

namespace Caldezo.Runtime.InternalServices {
	public sealed class NativeReferenceFactory {
		NativeReferenceFactory() {
		}

		public static unsafe IReference CreateActiveMemoryReference(_s_itbl_GenericObject* classRef, _s_root_GenericObject** p_KernelObject) {
			return new ActiveMemoryBundleConnector(classRef, p_KernelObject);
		}

		public static unsafe IReference CreateGroundReference(_s_root_GenericObject* o_KernelObject) {
			return new GroundReference(o_KernelObject);
		}

		/// <summary>
		/// Throws InvalidCastException if the reference does not implement INativeReference.
		/// </summary>
		public static unsafe void DetachInstance(IReference reference, _s_root_GenericObject* p_KernelObject) {
			((INativeReference)reference).DetachObject(p_KernelObject);
		}

	}
}
