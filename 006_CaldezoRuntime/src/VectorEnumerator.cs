/*
 * Presents a pair of raw pointers, a handle and its target, as a dictionary enumerator whose key
 * and value are ObjectHandle wrappers.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;
using Caldezo.Runtime;

namespace Caldezo.Runtime
{
    partial class VectorEnumerator : InstanceDiaphragm, System.Collections.IDictionaryEnumerator 
	{
	    internal VectorEnumerator(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive) : base(reference, exclusive)
	    {
	    }

		public override unsafe object Current
		{
		    get
            {
                // A null handle means there is no current entry, so Current is null, while Entry
                // below returns an entry with a null key and value.
                if (m_Handle == null)
                {
                    return null;
                }
                else
                {
                    return new DictionaryEntry(new ObjectHandle(new IntPtr(m_Handle)), new ObjectHandle(new IntPtr(m_Target)));
                }
            }
		}
		
		public override unsafe DictionaryEntry Entry
		{
		    get
		    {
		        if (m_Handle == null)
		        {
                    return new DictionaryEntry(null, null);
		        }
                else
                {
                    return new DictionaryEntry(new ObjectHandle(new IntPtr(m_Handle)), new ObjectHandle(new IntPtr(m_Target)));
                }
			}
		}
		
		public override unsafe object Key
		{
		    get
		    {
                // There is no null check here: with a null m_Handle, the key is a handle over
                // IntPtr.Zero, and Value behaves the same way for m_Target.
                return new ObjectHandle(new IntPtr(m_Handle));
			}
		}
		
		public override unsafe object Value
		{
		    get
		    {
                return new ObjectHandle(new IntPtr(m_Target));
			}
		}

        internal unsafe void* m_Handle;
		internal unsafe void* m_Target;
    }
}
