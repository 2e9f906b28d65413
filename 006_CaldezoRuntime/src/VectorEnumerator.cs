using System;
using System.Collections;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;
using Caldezo.Runtime;

namespace Caldezo.Runtime
{
    /// <summary>
    /// Enumerates kernel key/value pairs as ObjectHandle entries, taking the key from m_Handle and
    /// the value from m_Target.
    /// </summary>
    partial class VectorEnumerator : InstanceDiaphragm, System.Collections.IDictionaryEnumerator 
	{
	    internal VectorEnumerator(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive) : base(reference, exclusive)
	    {
	    }

		public override unsafe object Current
		{
		    get
            {
                // A null m_Handle means there is no current item: Current returns null and Entry
                // returns a pair of nulls.
                if (m_Handle == null)
                {
                    return null;
                }
                else
                {
                    IntPtr handle = default(IntPtr);
                    IntPtr target = default(IntPtr);
                    target = new IntPtr(m_Target);
                    global::Caldezo.ObjectHandle h2 = new global::Caldezo.ObjectHandle(target);
                    global::Caldezo.ObjectHandle h1 = default(global::Caldezo.ObjectHandle);
                    handle = new IntPtr(m_Handle);
                    h1 = new global::Caldezo.ObjectHandle(handle);
                    System.Collections.DictionaryEntry entry = new System.Collections.DictionaryEntry(h1, h2);
                    return entry;
                }
            }
		}
		
		public override unsafe DictionaryEntry Entry
		{
		    get
		    {
		        if (m_Handle == null)
		        {
                    System.Collections.DictionaryEntry entry;
                    entry = new System.Collections.DictionaryEntry(null, null);
		            return entry;
		        }
                else
                {
                    IntPtr handle = default(IntPtr);
                    IntPtr target = default(IntPtr);
                    target = new IntPtr(m_Target);
                    global::Caldezo.ObjectHandle h2 = new global::Caldezo.ObjectHandle(target);
                    global::Caldezo.ObjectHandle h1 = default(global::Caldezo.ObjectHandle);
                    handle = new IntPtr(m_Handle);
                    h1 = new global::Caldezo.ObjectHandle(handle);
                    System.Collections.DictionaryEntry entry = new System.Collections.DictionaryEntry(h1, h2);
                    return entry;
                }
			}
		}
		
		/// <summary>
		/// Key and Value skip the null check, so before the first item or after the last they
		/// return a handle built from a null pointer and never null.
		/// </summary>
		public override unsafe object Key
		{
		    get
		    {
                IntPtr handle = default(IntPtr);
                handle = new IntPtr(m_Handle);
                ObjectHandle h1 = new ObjectHandle(handle);
                return h1;
			}
		}
		
		public override unsafe object Value
		{
		    get
		    {
                IntPtr target = default(IntPtr);
                target = new IntPtr(m_Target);
                ObjectHandle h1 = new ObjectHandle(target);
                return h1;
			}
		}

        internal unsafe void* m_Handle;
		internal unsafe void* m_Target;
    }
}
