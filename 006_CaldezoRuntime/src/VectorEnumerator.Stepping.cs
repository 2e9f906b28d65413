/*
 * Enumerates the warden's Map as handle and target pairs. The first MoveNext copies the keys into
 * m_Keys. Each step looks its key up again, skipping keys removed since the copy. Reset drops the
 * copy so the next walk takes a fresh one.
 */
using System;
using System.Collections.Generic;
using VNPI;

namespace Caldezo.Runtime
{
    partial class VectorEnumerator
    {
        int[] m_Keys;
        int m_Index = -1;

        /// <summary>
        /// Steps through the warden's keys as they were when the walk began.
        /// </summary>
        public unsafe bool MoveNext()
        {
            KernelObject warden = KernelObject;
            if (m_Keys == null)
            {
                m_Keys = new List<int>(warden.Map.Keys).ToArray();
            }
            while (++m_Index < m_Keys.Length)
            {
                int target;
                // A key missing here was removed after the copy and is passed over.
                if (warden.Map.TryGetValue(m_Keys[m_Index], out target))
                {
                    m_Handle = (void*)m_Keys[m_Index];
                    m_Target = (void*)target;
                    return true;
                }
            }
            m_Handle = null;
            m_Target = null;
            return false;
        }

        public unsafe void Reset()
        {
            m_Keys = null;
            m_Index = -1;
            m_Handle = null;
            m_Target = null;
        }
    }
}
