using VNPI;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Caldezo;
using Caldezo.Runtime;

namespace Caldezo.Runtime
{
    /// <summary>
    /// Adapts a kernel reference to System.IO.Stream; it disposes the reference on Close only when
    /// it was created as exclusive.
    /// </summary>
    public class Stream : System.IO.Stream, IDiaphragm
    {
		internal INativeReferenceEx m_Reference;
		internal bool m_Exclusive;

		public override void Close()
		{
		    if (m_Reference != null)
		    {
		        if (m_Exclusive)
		        {
		            m_Reference.Dispose();
		        }
		        // The reference is dropped even when not exclusive, so a second Close does nothing
		        // and Reference returns null.
		        m_Reference = null;
		    }
		    base.Close();
		}
		
		public virtual IReference Reference
		{
		    get
		    {
		        return m_Reference;
		    }
		}

        internal Stream(INativeReferenceEx reference, [MarshalAs(UnmanagedType.U1)] bool exclusive)
        {
            m_Reference = reference;
            m_Exclusive = exclusive;
        }
        
        public static unsafe Stream FromContainer(Caldezo.IReference container, ObjectHandle handle)
		{
            ActiveMemoryBundleConnector localConnector = new ActiveMemoryBundleConnector(global::Module.get_itbl_CStreamReaderWriter(), null);
            NativeObject localReference;
            NativeObject containerObject = container.AttachNativeObject();
		    localReference = ((LiquidReference)localConnector).AttachNativeObject();
            // The container object and the local object are kept as precedents so that disposing
            // the connector releases both, in this order.
            localConnector.Precedents = new System.IDisposable[2];
            localConnector.Precedents[0] = containerObject;
            localConnector.Precedents[1] = localReference;
            // The reader/writer is constructed over the attached local object, reading from the
            // container at the given handle with a starting offset of 0.
            global::Module.CStreamReaderWriter__ctor(localReference.m_KernelObject, containerObject.m_KernelObject, handle.ToInt32(), 0L);
            // The stream is exclusive, so Close disposes the connector and with it the precedents.
            return new Stream(localConnector, true);
        }
    }
}
