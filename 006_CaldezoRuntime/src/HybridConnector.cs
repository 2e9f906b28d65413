/*
 * Native connector variant that hands both pointers to its base, discards any assigned component,
 * and leaves disposal to the base.
 */
using System.Runtime.InteropServices;

namespace Caldezo.Runtime
{
    class HybridConnector : NativeConnector
    {
        public unsafe HybridConnector(VNPI._s_root_GenericObject* server, void* handle) : base(server, handle) { }

        /// <summary>
        /// Assigned values are dropped, so nothing is stored.
        /// </summary>
        public override object Component { set { } }

        /// <summary>
        /// U1 marshals the flag as a single byte.
        /// </summary>
        protected internal override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
