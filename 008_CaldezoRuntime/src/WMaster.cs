/*
 * Wraps a native master object: ReviveSector attaches the referenced native object, passes its raw
 * pointer and the handle's Int32 value to the native routine, then releases the attachment.
 */
using System;
using VNPI = ILAlToNativeAssemblyExpv116;
using Module = ILAl32AssemblyExpv116;
using Caldezo;
using Caldezo.Runtime;
using Caldezo.Runtime.Services;
using Object = Caldezo.Object;

namespace Caldezo.Runtime {
public class WMaster: InstanceDiaphragm {
	
	internal WMaster(IReference reference, bool exclusive):base(reference, exclusive){}

	public void ReviveSector(Caldezo.ObjectHandle plasma) {
		unsafe {
			var nativeObject = Reference.AttachNativeObject();
			VNPI._s_root_GenericObject* objectPtr;
			uint operationStatus;
			IntPtr objectIntPtr = nativeObject.ObjectIntPtr;
			// This pointer stays valid only until nativeObject is disposed below.
			objectPtr = (VNPI._s_root_GenericObject*)objectIntPtr.ToPointer();
{
	try {

operationStatus = Module.M1Master__ReviveSector(objectPtr, plasma.ToInt32());
	} finally {
	// Runs in finally, so the attachment is released even when the native call throws.
	nativeObject.Dispose();
	}
}
		}
	}

	protected override void Dispose(bool disposing) {
		base.Dispose(disposing);
	}
}
}
