/*
 * Routes every disposal path into the single shutdown call Module1.TerminateVnpi; the public
 * Dispose takes the managed branch, and either branch of Dispose(bool) ends at Terminate.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace Caldezo.Runtime.ConstrainedExecution
{
    /// <summary>
    /// A critical finalizer for shared resources, to be destructed at program termination.</summary>
    public class Singleton : CriticalFinalizerObject, IDisposable
    {
        private void Terminate()
        {
            Module1.TerminateVnpi();
        }

        private void ReleaseManaged()
        {
            this.Terminate();
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Both branches run the same shutdown call; ReleaseManaged adds nothing else.
            if (disposing)
            {
                this.ReleaseManaged();
            }
            else
            {
                this.Terminate();
            }

        }
        public void Dispose()
        {
            this.Dispose(true);
            // Keeps the runtime from finalizing this object after explicit disposal.
            GC.SuppressFinalize(this);
        }
    }
}
