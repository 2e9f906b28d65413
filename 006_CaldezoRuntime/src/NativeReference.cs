using VNPI;
namespace Caldezo.Runtime {
	/// <summary>
	/// Indicates a class of immanent native references.
	/// </summary>
	internal interface INativeReference {
		/// <summary>
		/// Each attached object must be released with DetachObject.
		/// </summary>
		unsafe _s_root_GenericObject* AttachObject();
		unsafe void DetachObject(_s_root_GenericObject* @object);
    }


	/// <summary>
	/// Reference class with explicit reference count controls.
	/// </summary>
	internal interface INativeReferenceEx : INativeReference, IReference {
		/// <summary>
		/// Both return the resulting lock count; calls must be balanced.
		/// </summary>
		int IncreaseLock();
		int DecreaseLock();
	}
}
