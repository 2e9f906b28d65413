/*
 * Static helpers that wrap a native class pointer and object slot in a TaskMemoryNativeConnector,
 * then detach native objects through that returned reference.
 */
namespace Caldezo.Runtime {
	public sealed class TaskMemoryNativeFactory {
		private TaskMemoryNativeFactory() {
		}

		public static unsafe IReference CreateReference(VNPI._s_itbl_GenericObject *classRef, VNPI._s_root_GenericObject **p_KernelObject) {
			return new TaskMemoryNativeConnector(classRef, p_KernelObject);
		}

		/// <summary>
		/// The cast throws InvalidCastException when the reference does not implement
		/// INativeReference.
		/// </summary>
		public static unsafe void DetachInstance(IReference reference, VNPI._s_root_GenericObject *p_KernelObject) {
			((INativeReference)reference).DetachObject(p_KernelObject);
		}
	}
}
