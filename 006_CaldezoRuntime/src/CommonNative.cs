/*
 * Defines an exception that carries a native result code, exposed as a handle, and a connector
 * whose disposal tears down native state in a fixed order. Dispose first terminates the kernel
 * object while its server and handle fields are set, then disposes each precedent in array order,
 * and finally defers to the base class.
 */
using System;
using System.Runtime.InteropServices;

namespace Caldezo.Runtime
{
    /// <summary>
    /// 表示由本机代码抛出的异常。
    /// </summary>
    [Serializable]
    public class NativeException : Exception
    {
        /// <summary>
        /// 初始化 NativeException 类的新实例。
        /// </summary>
        public NativeException(uint result, string message)
            : base(message)
        {
            m_KernelResult = result;
        }
        /// <summary>
        /// 初始化 NativeException 类的新实例。
        /// </summary>
        public NativeException(uint result)
        {
            m_KernelResult = result;
        }
        /// <summary>
        /// 初始化 NativeException 类的新实例。
        /// </summary>
        public NativeException()
        {
            // The parameterless form records a result of zero.
            m_KernelResult = 0u;
        }

        protected uint m_KernelResult;
        /// <summary>
        /// 获取内核的返回值。
        /// </summary>
        public ObjectHandle ResultHandle
        {
            get
            {
                // The stored uint widens to a pointer-sized value, and each read builds a new
                // ObjectHandle around it.
                IntPtr ptr = new IntPtr(m_KernelResult);
                var handle = new ObjectHandle(ptr);
                return handle;
            }
        }
    }

    /// <summary>
    /// 正在由本机代码注册定的任务对象。
    /// </summary>
    internal class TaskMemoryNativeConnector : NativeConnector
    {
        #region Properties

        // Precedents

        protected internal IDisposable[] m_Precedents;
        /// <summary>
        /// 获取或设置该对象的前件。
        /// </summary>
        public IDisposable[] Precedents
        {
            get
            {
                return m_Precedents;
            }
            set
            {
                m_Precedents = value;
            }
        }

        #endregion

        #region Functions

        protected internal override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Zeroing both fields after the native call makes a repeated Dispose skip this block.
            if (m_KernelServer != null)
            {
                unsafe
                {
                    global::Module.VnpiTerminateObject(
                        (void*)m_KernelServer,
                        65536,
                        (void*)m_KernelHandle,
                        AttachObject());
                }
                m_KernelServer = 0;
                m_KernelHandle = 0;
            }
            if (m_Precedents != null)
            {
                int i = 0;
                // The guard is needed because a do-while runs once before testing, so an empty
                // array would otherwise index element zero.
                if (0 < (m_Precedents.Length))
                {
                    do
                    {
                        // A null element throws here, and any exception stops the loop before the
                        // remaining precedents are reached.
                        m_Precedents[i].Dispose();
                        i = (i + 1);
                    }
                    while (i < (m_Precedents.Length));
                }
                // Clearing the array makes a second Dispose skip the precedents instead of
                // disposing them again.
                m_Precedents = null;
            }
            // Base disposal runs last, and only when no precedent has thrown.
            base.Dispose(disposing);
        }

        #endregion

    }
}
