/*
 * A native connector that holds a managed component object and disposes it together with the
 * connector.
 */
using System;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    internal class BundleConnector : NativeConnector
    {
		public unsafe BundleConnector(_s_root_GenericObject* server, void* handle) : base(server, handle)
		{
		    this.m_Component = null;
		}
		
		public override object Component
		{
		    get
		    {
		        return m_Component;
		    }
		}
		
		protected internal override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		    if (disposing)
		    {
		        // The field is cleared before the component is disposed, so a repeated call finds
		        // null. When disposing is false, the component is left alone.
		        IDisposable idisposable = this.m_Component as IDisposable;
		        this.m_Component = null;
		        if (idisposable != null)
		        {
		            idisposable.Dispose();
		        }
		    }
		    base.Dispose(disposing);
		}

        public object m_Component;
    }
}
