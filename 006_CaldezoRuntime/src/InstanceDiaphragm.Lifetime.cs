/*
 * Gives a view its hold on a kernel object through a shared reference with a lock count, and
 * supplies the defaults a plain view answers with. InternalConstructor takes one lock and Dispose
 * gives it back, so the two must be paired for each view. KernelObject resolves the reference
 * again on each read, and the members past it return null, Null or an empty entry, or throw, until
 * a subclass overrides them.
 */
using System;
using System.Collections;
using System.Diagnostics;
using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    public partial class InstanceDiaphragm
    {
        #region methods
        internal void InternalConstructor(INativeReferenceEx reference, bool exclusive)
        {
            m_Reference = reference;
            m_Exclusive = exclusive;
            debug_CtorStackTrace = global::Caldezo.Runtime.StressDiagnostics.StackTraceSwitch ? global::Module.cd(new StackTrace(true)) : string.Empty;
            debug_DtorStackTrace = string.Empty;
            // A null reference takes no lock, and Dispose then skips the release too.
            if (m_Reference != null)
            {
                m_Reference.IncreaseLock();
            }
        }

        /// <summary>
        /// Releases this view's lock; an exclusive view also disposes its reference. The kernel object stays.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_Reference != null)
            {
                // The count is shared by every view on this reference. For example, two views
                // bring it to 2, and the first Dispose leaves 1 with nothing freed. The reference
                // is disposed only when the count falls to zero or below and this view is
                // exclusive.
                if (m_Reference.DecreaseLock() <= 0 && m_Exclusive)
                {
                    m_Reference.Dispose();
                }
                // Clearing the field makes a second Dispose skip the decrement, so a view lowers
                // the count at most once.
                m_Reference = null;
            }
            base.Dispose(disposing);
        }

        internal unsafe KernelObject KernelObject
        {
            get
            {
                _s_root_GenericObject* kernelObject = m_Reference.AttachObject();
                // The finally pairs each AttachObject with DetachObject, even when FromPointer
                // throws.
                try
                {
                    return KernelObject.FromPointer(kernelObject);
                }
                finally
                {
                    m_Reference.DetachObject(kernelObject);
                }
            }
        }

        public virtual object Component
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public virtual IWorkspace Workspace => null;

        public virtual ObjectHandle PlasmaHandle => ObjectHandle.Null;

        public virtual object Current => null;

        public virtual DictionaryEntry Entry => new DictionaryEntry(null, null);

        public virtual object Key => null;

        public virtual object Value => null;
        #endregion
    }
}
