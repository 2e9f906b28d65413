/*
 * Exposes a native reference as a System.IO.Stream, owning the reference only when constructed as
 * exclusive.
 */
using VNPI;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Caldezo;
using Caldezo.Runtime;

namespace Caldezo.Runtime
{
    public partial class Stream : System.IO.Stream, IDiaphragm
    {
		internal INativeReferenceEx m_Reference;
		internal bool m_Exclusive;

		public override void Close()
		{
		    if (m_Reference != null)
		    {
		        // Only an exclusive stream disposes the reference; a shared one just drops it.
		        // Clearing the field makes a second Close skip this block.
		        if (m_Exclusive)
		        {
		            m_Reference.Dispose();
		        }
		        m_Reference = null;
		    }
		    base.Close();
		}
		
		public virtual IReference Reference
		{
		    get
		    {
		        return m_Reference;
		    }
		}

        internal Stream(INativeReferenceEx reference, [MarshalAs(UnmanagedType.U1)] bool exclusive)
        {
            m_Reference = reference;
            m_Exclusive = exclusive;
        }
        
        /// <summary>
        /// Opens the container's child stream at the given handle, from offset 0; Close releases it.
        /// </summary>
        public static Stream FromContainer(IContainer container, ObjectHandle handle)
        {
            // The cast throws InvalidCastException if the attached connector is not this Stream
            // type.
            return (Stream)container.AttachConnector(handle);
        }
    }
}
