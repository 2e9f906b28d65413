/*
 * Exception that carries a handle to a kernel result, defaulting to Null (0) when none is given.
 * The handle survives .NET serialization: GetObjectData adds it under "m_KernelResult" after the
 * base data, and the serialization constructor reads the same key back. Renaming the key on either
 * side breaks round-trips.
 */
using System;
using System.Runtime.Serialization;
using Caldezo;

namespace Caldezo.Runtime
{
	[Serializable()]
	public class NativeException : Exception
	{
		protected ObjectHandle m_KernelResult;

		public NativeException()
		{
			m_KernelResult = ObjectHandle.Null;
		}

		public NativeException(ObjectHandle result)
		{
			m_KernelResult = result;
		}

		public NativeException(ObjectHandle result, string message)
		: base(message)
		{
			m_KernelResult = result;
		}

		public NativeException(ObjectHandle result, string message, Exception innerException)
		: base(message, innerException)
		{
			m_KernelResult = result;
		}

		public NativeException(SerializationInfo info, StreamingContext context)
		: base(info, context)
		{
			m_KernelResult = (ObjectHandle)info.GetValue("m_KernelResult", typeof(ObjectHandle));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);

			info.AddValue("m_KernelResult", m_KernelResult);
		}

		/// <summary>
		/// Returns a handle to the kernel result object.
		/// </summary>
		public ObjectHandle ResultHandle
		{
			get { return m_KernelResult; }
		}
	}
}
