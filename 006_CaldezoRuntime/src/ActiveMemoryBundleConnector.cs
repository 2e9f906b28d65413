/*
 * Extends the bundle connector with disposables that its kernel object depends on, set through
 * Precedents. Dispose terminates the kernel object under the operative lock, then disposes each
 * non-null precedent, then runs bundle disposal for the component.
 */
using System;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    internal class ActiveMemoryBundleConnector : BundleConnector
    {
		protected internal IDisposable[] m_Precedents;
        
        public IDisposable[] Precedents
        {
            get
            {
        		return m_Precedents;
            }
            set
            {
        		m_Precedents = value;
            }
        }

		protected internal override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		    // The kernel object is terminated before the precedents are disposed, because the stream
		    // built on them must be torn down first.
		    if (m_KernelServer != null)
		    {
		        global::Module.VnpiEnterOperativeLock();
		        try
		        {
                    // Zeroing the server and handle afterwards makes a second Dispose skip this
                    // block.
                    global::Module.VnpiTerminateObject(this.m_KernelServer, 16777216u, this.m_KernelHandle, this.AttachObject());
		            this.m_KernelServer = ((_s_root_GenericObject*)0);
		            this.m_KernelHandle = (void*)0;
		        }
		        finally
		        {
		            global::Module.VnpiLeaveOperativeLock();
		        }
		    }
		    if (this.m_Precedents != null)
		    {
		        for (int i = 0; i < this.m_Precedents.Length; i++)
		        {
		            IDisposable idisposable = this.m_Precedents[i];
		            if (idisposable != null)
		            {
		                idisposable.Dispose();
		            }
		        }
		        // Clearing the array stops a repeated Dispose from disposing the precedents twice.
		        this.m_Precedents = null;
		    }
		    base.Dispose(disposing);
		}
    }
}
