/*
 * Base class for connectors backed by a kernel server and handle, and the factory that wraps a
 * kernel object in the matching managed class. GetComposite attaches the kernel object, reads its
 * interface table pointer and compares it with the module's known tables, building a domain,
 * mother, composite, sector, warden or stream wrapper. Unknown tables fall back to the type map
 * filled by NativeMother.RegisterKernelClass. GetContainer runs that factory on the connector
 * itself, and Workspace uses the same attach, lock, call, unlock, detach order as
 * InstanceConnector.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    internal abstract class NativeConnector : LiquidReference, IConnectorEx, INativeReferenceEx
    {
        public abstract object Component
        {
            get;
            set;
        }

        public unsafe NativeConnector(_s_root_GenericObject* server, void* handle) : base(server, handle)
		{
        }

		protected internal static object GetContainer(INativeReferenceEx reference, [MarshalAs(UnmanagedType.U1)] bool exclusive, Type type)
		{
            // Both handles are ObjectHandle.Null here, so wrappers that take a plasma and parent
            // ground receive empty handles.
            return GetComposite(reference, exclusive, ObjectHandle.Null, ObjectHandle.Null);
		}
        
        public override object GetContainer()
        {            
            // Non-exclusive, so a resulting diaphragm's Clone shares this connector instead of
            // cloning it.
            return NativeConnector.GetContainer(this, false, null);
        }
		
		public override unsafe IWorkspace Workspace
		{
		    get
		    {
                _s_root_GenericObject* kernelObject = AttachObject();
                IWorkspace result;
                try
                {
                    global::Module.VnpiEnterOperativeLock();
                    try
                    {
                        result = global::Module.ck(kernelObject);
                    }
                    finally
                    {
                        global::Module.VnpiLeaveOperativeLock();
                    }
                }
                finally
                {
                    DetachObject(kernelObject);
                }
                return result;
		    }
		}

		protected internal override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		    base.Dispose(disposing);
		    return;
		}
		
		protected internal static unsafe System.IDisposable GetComposite(INativeReferenceEx reference, [MarshalAs(UnmanagedType.U1)] bool exclusive, ObjectHandle objectPlasma, ObjectHandle parentGround)
		{
		    System.IDisposable idisposable = null;
            _s_root_GenericObject* kernelObject = reference.AttachObject();
		    try
		    {
                // The first pointer-sized word of the kernel object is read as its interface
                // table, which identifies its class.
                _s_itbl_GenericObject* classObject = *(_s_itbl_GenericObject**)kernelObject;
                if (classObject == global::Module.get_itbl_GCDomain())
                {
		            // Throws InvalidCastException unless the reference is a DomainConnector. The
		            // domain and mother wrappers take no plasma or parent ground handles.
		            idisposable = new NativeDomain((DomainConnector)reference, exclusive);
                }
                else if (classObject == global::Module.get_itbl_GCMother())
                {
		            idisposable = new NativeMother(reference, exclusive);
                }
                else if (classObject == global::Module.get_itbl_GCScalar())
                {
		            idisposable = new InstanceComposite(reference, exclusive, objectPlasma, parentGround);
                }
                else if (classObject == global::Module.get_itbl_GCSector())
                {
		            idisposable = new NativeSector(reference, exclusive, objectPlasma, parentGround);
                }
                else if ((classObject == global::Module.get_itbl_CSystemMemory()) || 
                         (classObject == global::Module.get_itbl_CSystemStream()) || 
                         (classObject == global::Module.get_itbl_VMemoryVendor()) || 
                         (classObject == global::Module.get_itbl_VStreamVendor()) || 
                         (classObject == global::Module.get_itbl_VClusterManager()) || 
                         (classObject == global::Module.get_itbl_GCWarden()))
                {
		            // Every table in this six-way condition maps to NativeWarden.
		            idisposable = new NativeWarden(reference, exclusive, objectPlasma, parentGround);
                }
		        else if (classObject == global::Module.get_itbl_GCStream())
		        {
		            idisposable = (IDisposable)new StreamComposite(reference, exclusive, objectPlasma, parentGround);
		        }
                else
                {
                    IntPtr classPtr;
                    Environment current = Environment.Current;
                    classPtr = new IntPtr((void*)classObject);
                    // IntPtr keys compare by value, so a fresh IntPtr over the same table pointer
                    // finds the entry registered earlier. With no map or no entry, the method
                    // returns null.
                    if (current.m_MotherClassesMap != null && current.m_MotherClassesMap.ContainsKey(classPtr))
                    {
                        Type type = current.m_MotherClassesMap[classPtr] as Type;
                        // NativeWarden and StreamComposite are constructed directly; any other
                        // registered type goes through reflection.
                        if (type == typeof(NativeWarden))
                        {
                            idisposable = new NativeWarden(reference, exclusive, objectPlasma, parentGround);
                        }
                        else if (type == typeof(StreamComposite))
                        {
                            idisposable = (IDisposable)new StreamComposite(reference, exclusive, objectPlasma, parentGround);
                        }
                        else
                        {
                            // Activator binds to a public constructor taking a reference, a bool
                            // and two ObjectHandle values; a registered type without one makes it
                            // throw MissingMethodException.
                            idisposable = (IDisposable)Activator.CreateInstance(type, new object[]
				            {
				                reference,
				                exclusive,
				                objectPlasma,
				                parentGround
				            });
                        }
                    }
                }
		    }
		    finally
		    {
		        // Detaching in finally balances the attach even when a constructor throws.
		        reference.DetachObject(kernelObject);
		    }
		    return idisposable;
		}

		protected internal System.ComponentModel.EventHandlerList EventsInternal
		{
		    get
		    {
		        return this.m_Events;
		    }
		}
		
		protected internal System.ComponentModel.EventHandlerList GetEventHandlerListInternal()
		{
	        return base.GetEventHandlerList();
		}
    }
}
