/*
 * Resolves a store root pointer and a handle into a kernel object on each call, rather than
 * keeping the object. Views count their locks here through IncreaseLock and DecreaseLock.
 */
using System;
using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    /// <summary>
    /// The server is the root of a kernel store, the handle the object's handle in it (0: the root itself).
    /// </summary>
    internal partial class LiquidReference
    {
        internal int m_Lock;

        /// <summary>
        /// The object's store root becomes the server, and its integer handle is carried in the
        /// pointer-sized handle field.
        /// </summary>
        internal unsafe LiquidReference(KernelObject @object)
            : this(@object.m_Ground.Root.Pointer, (void*)@object.Handle)
        {
        }

        public unsafe _s_root_GenericObject* AttachObject()
        {
            KernelObject server = KernelObject.FromPointer(m_KernelServer);
            if (server == null)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            // A null handle means the root itself, which is returned without a lookup.
            if (m_KernelHandle == null)
            {
                return m_KernelServer;
            }
            // The lookup runs on every attach, so an object gone from its store raises
            // NativeException instead of being returned.
            KernelObject kernelObject = server.m_Ground.Get((int)m_KernelHandle);
            if (kernelObject == null)
            {
                throw new NativeException(new ObjectHandle((int)m_KernelHandle), "The kernel object no longer exists.");
            }
            return kernelObject.Pointer;
        }

        public unsafe void DetachObject(_s_root_GenericObject* o_KernelObject)
        {
        }

        /// <summary>
        /// This returns the count after the change, and InstanceDiaphragm.Dispose compares that
        /// count with zero.
        /// </summary>
        public int IncreaseLock()
        {
            return ++m_Lock;
        }

        public int DecreaseLock()
        {
            return --m_Lock;
        }

        internal unsafe KernelObject KernelObject
        {
            get { return KernelObject.FromPointer(AttachObject()); }
        }
    }
}
