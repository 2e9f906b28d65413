/*
 * Wraps a native reference with an exclusivity flag and debug stack-trace fields. Clone makes a
 * shallow copy and resets the trace fields. The copy then either gets its own cloned reference or
 * shares the existing one, and the lock count is raised on whichever reference it holds.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    public partial class InstanceDiaphragm : DisposableObject, IDiaphragm, System.ICloneable 
    {
        #region methods
        public InstanceDiaphragm(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive) 
        {
			// The cast throws InvalidCastException when the reference is not INativeReferenceEx;
			// the Reference setter casts the same way.
			this.InternalConstructor((INativeReferenceEx)reference, exclusive);
		}

		public virtual IReference Reference
		{
		    get
		    {
		        return m_Reference;
		    }
            set
            {
                m_Reference = (INativeReferenceEx)value;
            }
		}

        public virtual object Clone()
        {
            // MemberwiseClone copies fields only, so until it is replaced below, the copy shares
            // m_Reference with this instance.
            InstanceDiaphragm clonedDiaphragm = (base.MemberwiseClone() as InstanceDiaphragm);
            if (global::Caldezo.Runtime.StressDiagnostics.StackTraceSwitch)
            {
                clonedDiaphragm.debug_CtorStackTrace = global::Module.cd(new StackTrace(true));
            }
            else
            {
                clonedDiaphragm.debug_CtorStackTrace = string.Empty;
            }
            clonedDiaphragm.debug_DtorStackTrace = string.Empty;

            if (m_Exclusive == true)
            {
                // Throws NullReferenceException if the reference is not ICloneable, since the
                // as-cast then yields null.
                clonedDiaphragm.m_Reference = (m_Reference as System.ICloneable).Clone() as INativeReferenceEx;
                clonedDiaphragm.m_Reference.IncreaseLock();
            }
            else
            {
                clonedDiaphragm.m_Reference.IncreaseLock();
            }

            return clonedDiaphragm;
        }
        #endregion

        #region fields
		internal INativeReferenceEx m_Reference;
		internal bool m_Exclusive;
		internal string debug_CtorStackTrace;
		internal string debug_DtorStackTrace;
        #endregion
    }
}
