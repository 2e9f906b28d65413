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
			var reference_strong = Reference.AttachNativeObject();
			VNPI._s_root_GenericObject* _caldezo_type_this;
			uint _caldezo_var_returnValue;
			IntPtr _caldezo_ptr_this = reference_strong.ObjectIntPtr;
			// This pointer stays valid only until reference_strong is disposed below.
			_caldezo_type_this = (VNPI._s_root_GenericObject*)_caldezo_ptr_this.ToPointer();
{
	// Disposing in finally releases the native attachment even if the native call throws.
	try {

_caldezo_var_returnValue = Module.M1Master__ReviveSector(_caldezo_type_this, plasma.ToInt32());
	} finally {
	reference_strong.Dispose();
	}
}
		}
	}

	protected override void Dispose(bool disposing) {
		base.Dispose(disposing);
	}
}
}
