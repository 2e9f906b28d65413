/*
 * A native connector over a kernel server and handle whose Component setter discards any value,
 * and whose disposal adds nothing to NativeConnector's.
 */
using System.Runtime.InteropServices;
using Caldezo;
using VNPI;
using Caldezo.Runtime;

namespace Caldezo.Runtime
{
    internal class AccessConnector : NativeConnector
    {
		public unsafe AccessConnector(_s_root_GenericObject* server, void* handle) : base(server, handle)
		{
		    return;
		}
		public override object Component
		{
			set
			{
                // This property is intentionally left empty.
                ;
                return;
			}
		}
		/// <summary>
		/// Base disposal ends in LiquidReference, which zeroes the server and handle.
		/// </summary>
		protected internal override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		    base.Dispose(disposing);
		    return;
		}        
    }
}
