/*
 * Backs the Component and Workspace properties with module calls on a kernel object obtained from
 * the shared reference. Each accessor attaches the object, enters the operative lock, makes one
 * call, then leaves the lock and detaches in nested finally blocks, so both are released even if
 * the call throws. FromConnector builds a composite from any cloneable connector.
 */
using System;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    public class InstanceConnector : InstanceDiaphragm, Caldezo.IConnector
    {
        /// <summary>
        /// Turns a connector into a composite: the connector is cloned into a new view of the same
        /// kernel object.
        /// </summary>
        public static IComposite FromConnector(Object connector)
        {
            // Throws InvalidCastException if the argument is not ICloneable or the clone is not an
            // IComposite.
            return (IComposite)((System.ICloneable)connector).Clone();
        }        

        public InstanceConnector(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive) : base(reference, exclusive)
        {
        }

		public override unsafe object Component
		{
		    get
		    {
                _s_root_GenericObject* kernelObject = m_Reference.AttachObject();
                object result;
                try
                {
                    // The lock is taken after attaching and released before detaching, so the lock
                    // scope nests inside the attach scope.
                    global::Module.VnpiEnterOperativeLock();
                    try
                    {
                        result = global::Module.ci(kernelObject);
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
                return result;
		    }
		    set
		    {
                _s_root_GenericObject* kernelObject = m_Reference.AttachObject();
                try
                {
                    global::Module.VnpiEnterOperativeLock();
                    try
                    {
                        // The value goes to Module.cj unchanged, with no null check here.
                        global::Module.cj(kernelObject, value);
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
		}
		
		public override unsafe IWorkspace Workspace
		{
		    get
		    {
                _s_root_GenericObject* kernelObject = m_Reference.AttachObject();
                IWorkspace result;
                try
                {
                    global::Module.VnpiEnterOperativeLock();
                    try
                    {
                        // Same attach, lock, call order as Component, with Module.ck as the call.
                        result = global::Module.ck(kernelObject);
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
                return result;
		    }
		}
    }
}
