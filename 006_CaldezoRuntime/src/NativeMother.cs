/*
 * Lets managed code register its own kernel classes with the kernel object factory and look up the
 * managed type tied to a kernel class. Registration updates both the kernel factory and the
 * per-environment map from class pointer to type, which NativeConnector.GetComposite consults for
 * classes it does not recognise.
 */
using System;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;
using Caldezo.Runtime;
using System.Collections;

namespace Caldezo.Runtime
{
    public class NativeMother : InstanceDiaphragm
    {
        internal NativeMother(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive) : base(reference, exclusive)
        {
        }


        public unsafe void RegisterKernelClass(ObjectHandle kernelClass, Type type, IntPtr classPtr)
        {
            _s_root_GenericObject* kernelObject = m_Reference.AttachObject();
            try
            {
                global::Module.VnpiEnterOperativeLock();
                try
                {
                    // The kernel factory is registered first and the managed map second, both
                    // inside the operative lock.
                    global::Module.VFObjectFactory__Register(kernelObject, kernelClass.ToInt32(), (_s_itbl_GenericObject*)classPtr.ToPointer());
                    Environment current = Environment.Current;
                    if (current.m_MotherClassesMap == null)
                    {
                        current.m_MotherClassesMap = new System.Collections.Hashtable();
                    }
                    // Hashtable.Add throws ArgumentException when the class pointer is already
                    // mapped.
                    current.m_MotherClassesMap.Add(classPtr, type);
                }
                finally
                {
                    global::Module.VnpiLeaveOperativeLock();
                }
            }
            finally
            {
                m_Reference.DetachObject(kernelObject);
            }
            return;
        }

        /// <summary>
        /// The managed type registered for the kernel class of this kind, or null.
        /// </summary>
        public Type GetTypeOfKernelClass(ObjectHandle kernelClass)
        {
            IntPtr classPtr = global::Module.ClassOfKind(kernelClass.ToInt32());
            Hashtable map = Environment.Current.m_MotherClassesMap;
            // A kind with no class pointer, a missing map or an unmapped pointer all give null.
            return (classPtr == IntPtr.Zero || map == null) ? null : map[classPtr] as Type;
        }
    }
}
