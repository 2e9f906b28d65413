using System;
using System.Runtime.InteropServices;
using Trace = System.Diagnostics.Trace;
using Environment = Caldezo.Runtime.Environment;
using ObjectMender = Caldezo.Runtime.ObjectMender;
using ObjectString = Caldezo.Runtime.ObjectString;
using ObjectHandle = Caldezo.ObjectHandle;
using ObjectAnchor = Caldezo.ObjectAnchor;
using ObjectStorage = Caldezo.ObjectStorage;
using LiteralString = Caldezo.Runtime.LiteralString;
using SchemeChar = System.Char;
using ScopeW = VNPI._s_root_GenericObject;
using CallbackPeer = VNPI._s_scheme_resolve_char_jack;
using CallbackMark = VNPI._s_scheme_restore_track_callback; 

namespace Caldezo.Runtime
{
    /// <summary>
    /// m_MatrixCreated gates DeposeMatrix in Dispose. When it is false, disposal never touches the
    /// native matrix.
    /// </summary>
    public class HFacade : InstanceDiaphragm, ISemiotics
    {
        internal Boolean m_MatrixCreated;

        internal HFacade(IReference reference, [MarshalAs(UnmanagedType.U1)] Boolean exclusive) : base(reference,exclusive)
        {
            m_MatrixCreated = false;
        }

        unsafe public override void ReviveSector(ObjectHandle plasma)
        {
            using(NativeObject _nat_this = Reference.AttachNativeObject())
            {
                ScopeW* _this = (ScopeW*)_nat_this.ObjectIntPtr.ToPointer();
                // Taken only after the native object is attached. The finally block releases it
                // before the using block detaches the object.
                Module.VnpiEnterOperativeLock();
                try
                {
                    Module.M2Facade__ReviveSector(_this, (void*)plasma.ToInt32());
                }
                finally
                {
                    Module.VnpiLeaveOperativeLock();
                }
            }
        }

        unsafe protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                // This first check avoids attaching and locking when there is nothing to depose.
                if (m_MatrixCreated)
                {
                    NativeObject _nat_this = Reference.AttachNativeObject();
                    // When no native object can be attached, nothing is deposed and
                    // m_MatrixCreated stays set.
                    if (null != _nat_this)
                    {
                        using (_nat_this)
                        {
                            ScopeW* _this = (ScopeW*)_nat_this.ObjectIntPtr.ToPointer();
                            Module.VnpiEnterOperativeLock();
                            try
                            {
                                // Checked again under the lock, and cleared before the native
                                // call. The matrix is then deposed at most once, even if Dispose
                                // overlaps itself or DeposeMatrix throws.
                                if (m_MatrixCreated)
                                {
                                    m_MatrixCreated = false;
                                    Module.M2Facade__DeposeMatrix(_this);
                                }
                            }
                            finally
                            {
                                Module.VnpiLeaveOperativeLock();
                            }
                        }
                    }
                }
            }
            // Runs for both disposing and finalizing paths, after any matrix release.
            base.Dispose(disposing);
        }
    }
}
