/*
 * Provides the native reference types that wrap raw kernel object pointers. DirectReference holds
 * one pointer and hands it out without reference counting. LiquidReference holds a server pointer
 * and handle pair used by derived connectors and clears both on disposal, after which
 * get_IsDisposed reports 1. StressDiagnostics holds the global switch that turns on stack-trace
 * capture in clones and disposals.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    internal class DirectReference : DisposableObject, INativeReferenceEx
    {
        internal unsafe _s_root_GenericObject* m_KernelObject;
        public unsafe DirectReference(_s_root_GenericObject* @object)
        {
            m_KernelObject = @object;
        }

        public NativeObject AttachNativeObject()
        {
            return new NativeObject(this);
        }

        /// <summary>
        /// Returns the stored pointer as is. DetachObject does nothing and the lock methods return
        /// constants, so a caller's attach/detach pair costs nothing here.
        /// </summary>
        public unsafe _s_root_GenericObject* AttachObject()
        {
            return m_KernelObject;
        }

        public unsafe void DetachObject(_s_root_GenericObject* o_KernelObject)
        {
            // Intentionally left blank.
            ;
        }

        public int IncreaseLock()
        {
            return 1;
        }

        public int DecreaseLock()
        {
            return 0;
        }
    }


    internal sealed class StressDiagnostics
    {
        /// <summary>
        /// A static bool, so it is false until set; it is read by InstanceDiaphragm.Clone and
        /// LiquidReference.Dispose.
        /// </summary>
        public static bool StackTraceSwitch;
        private StressDiagnostics()
        {
        }
    }

    /// <summary>
    /// This class represents native reference to composite inside the kernel.
    /// </summary>
    internal partial class LiquidReference : DisposableObject, INativeReferenceEx, System.ICloneable
    {
        /// <summary>
        /// Stores the stack trace captured on disposal.
        /// </summary>
        internal string debug_DtorStackTrace;
        /// <summary>
        /// Kernel object server.
        /// </summary>
        protected internal unsafe _s_root_GenericObject* m_KernelServer;
        /// <summary>
        /// Kernel object handle for the object server.
        /// </summary>
        protected internal unsafe void* m_KernelHandle;
        /// <summary>
        /// LiquidReference class c-tor.
        /// </summary>
        /// <param name="server">Kernel object server.</param>
        /// <param name="handle">Kernel object handle for the object server.</param>
        public unsafe LiquidReference(_s_root_GenericObject* server, void* handle)
        {
            m_KernelServer = server;
            m_KernelHandle = handle;
            debug_DtorStackTrace = string.Empty;
            return;
        }

        public NativeObject AttachNativeObject()
        {
            return new NativeObject(this);
        }

		public Object Clone()
		{
			// The shallow copy shares the server and handle pointers, so both instances address
			// one kernel object, and disposing one does not zero the other's fields.
			LiquidReference clonedReference = (base.MemberwiseClone() as LiquidReference);
			clonedReference.debug_DtorStackTrace = string.Empty;
			return clonedReference;
		}

        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The trace is captured only while the field is still empty and the switch is on.
            if (debug_DtorStackTrace == string.Empty && Caldezo.Runtime.StressDiagnostics.StackTraceSwitch)
            {
                debug_DtorStackTrace = global::Module.ce();
            }
            m_KernelServer = (_s_root_GenericObject*)0;
            m_KernelHandle = (void*)0;
            base.Dispose(disposing);
            return;
        }

        protected internal unsafe int get_IsDisposed()
        {
            int result = default(int);
            // Both pointers must be non-null to give 0; for example, a non-null server with a null
            // handle gives 1.
            if (m_KernelServer != null && m_KernelHandle != null)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result;
        }
    }
}
