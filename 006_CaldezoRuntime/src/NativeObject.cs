/*
 * Holds one attach of a kernel object from a native reference and releases it on disposal, pairing
 * the attach made by AttachNativeObject with a DetachObject call.
 */
using VNPI;
using System;
using System.Runtime.InteropServices;
using Caldezo;

namespace Caldezo.Runtime
{
    public sealed class NativeObject : DisposableObject, INativeObject
    {
        internal unsafe _s_root_GenericObject* m_KernelObject;
        internal INativeReference m_NativeServer;
        internal unsafe NativeObject(INativeReference server)
        {
            this.m_NativeServer = server;
            // Attaching in the constructor keeps the pointer held from construction until Dispose.
            this.m_KernelObject = server.AttachObject();
            return;
        }

        public unsafe System.IntPtr ObjectIntPtr
        {
            get
            {
                return new IntPtr(this.m_KernelObject);
            }
        }


        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both fields are cleared after detaching, so a second Dispose does nothing and
            // ObjectIntPtr then gives IntPtr.Zero.
            if (this.m_NativeServer != null && this.m_KernelObject != null)
            {
                this.m_NativeServer.DetachObject(this.m_KernelObject);
                this.m_NativeServer = null;
                this.m_KernelObject = (_s_root_GenericObject*)0;
            }
            base.Dispose(disposing);
            return;
        }
    }
}
