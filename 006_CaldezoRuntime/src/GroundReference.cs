/*
 * A native reference that hands out its kernel object without counting: DetachObject does nothing
 * and the lock methods return fixed values, 1 and 0. Clone builds a new reference over the
 * attached kernel object, and Dispose passes null to SetConnector before base disposal.
 */
using System;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    internal partial class GroundReference : DisposableObject, INativeReferenceEx, System.ICloneable
    {
		internal unsafe _s_vfrm_signal_g* m_DrivenSignal;

		public unsafe GroundReference(_s_root_GenericObject* o_KernelObject)
		{
		    this.SetConnector(o_KernelObject);
		}
		public override unsafe object Clone()
		{
		    _s_root_GenericObject* kernelObject = this.AttachObject();
		    object clonedReference;
		    try
		    {
		        clonedReference = new GroundReference(kernelObject);
		    }
		    finally
		    {
		        // Detaching in finally balances the attach even if construction throws.
		        this.DetachObject(kernelObject);
		    }
		    return clonedReference;
		}

		public override NativeObject AttachNativeObject()
		{
		    return new NativeObject(this);
		}
		
		public override unsafe void DetachObject(_s_root_GenericObject* o_KernelObject)
		{
		    // Intentionally left blank.
		    ;
		}

		public override int IncreaseLock()
		{
		    return 1;
		}
	    
		public override int DecreaseLock()
		{
		    return 0;
		}

		protected internal override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		    this.SetConnector(null);
		    base.Dispose(disposing);
		    return;
		}

		protected internal unsafe int get_IsDisposed()
		{
		    // Reports 1 when m_DrivenSignal is null and 0 otherwise.
		    return (this.m_DrivenSignal == null) ? 1 : 0;
		}
    }
}
