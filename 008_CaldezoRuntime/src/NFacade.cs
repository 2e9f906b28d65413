/*
 * Implements ISemiotics by forwarding calls to native module functions on the object behind its
 * reference. Both ReviveSector and Dispose attach the native object inside a using block. They
 * make the native call between VnpiEnterOperativeLock and VnpiLeaveOperativeLock, with the leave
 * in a finally so that a throwing native call still releases the lock.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Caldezo;
namespace Caldezo.Runtime
{
    /// <summary>
    /// NativeFacade of ISemiotics instance.
    /// </summary>
    public class NFacade : InstanceDiaphragm, ISemiotics
    {
        /// <summary>
        /// Records whether a native region exists that Dispose must depose. It starts false, and
        /// Dispose clears it before DeposeRegion so that the region is deposed at most once.
        /// </summary>
        internal bool m_RegionCreated;
        internal NFacade(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive) : base(reference, exclusive)
        {
            m_RegionCreated = false;
        }

        public override unsafe void ReviveSector(ObjectHandle plasma)
        {
            using (var instance = Reference.AttachNativeObject())
            {
                var objectPtr = (VNPI._s_root_GenericObject*)instance.ObjectIntPtr.ToPointer();
                Module.VnpiEnterOperativeLock();
                try
                {
                    // The handle crosses to native code as a 32-bit integer via ToInt32.
                    Module.M3Facade__ReviveSector(objectPtr, plasma.ToInt32());
                }
                finally
                {
                    Module.VnpiLeaveOperativeLock();
                }
            }
        }

        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing is false, no native cleanup runs and only the base disposal happens.
            if (disposing && m_RegionCreated)
            {
                using (var instance = Reference.AttachNativeObject())
                {
                    if (instance != null)
                    {
                        var objectPtr = (VNPI._s_root_GenericObject*)instance.ObjectIntPtr.ToPointer();
                        Module.VnpiEnterOperativeLock();
                        try
                        {
                            // Checked again under the lock, so a second Dispose that passed the
                            // outer check cannot depose the region twice.
                            if (m_RegionCreated)
                            {
                                m_RegionCreated = false;
                                Module.M3Facade__DeposeRegion(objectPtr);
                            }
                        }
                        finally
                        {
                            Module.VnpiLeaveOperativeLock();
                        }
                    }
                }
            }
            // Base disposal runs last in every case, after any region is deposed.
            base.Dispose(disposing);
        }
    }
}
