using System;
using Caldezo;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Caldezo.Runtime {
	
	/// <summary>
	/// Each member enters the engine's operation lock before touching the native object and leaves
	/// it in a finally block.
	/// </summary>
	public class LFacade:InstanceDiaphragm, ISemiotics	{
		#region Constructors

		internal LFacade(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive) : base (reference, exclusive)
		{
		}

		#endregion

		#region Nested types declarations
		#endregion

		#region Delegate members declarations
		#endregion

		#region Field members declarations
		#endregion

		#region Explicit interface implementations
		#endregion

		#region Child accessor methods
		#endregion

		#region Custom inner classes support
		#endregion

		#region Dynamical child accessor methods
		#endregion

		#region Public methods and operators
		#endregion // Public methods and operators

			public override unsafe void ReviveSector(ObjectHandle plasma)
			{
				Module.VnpiEnterOperativeLock();
				
				try
				{
					
					uint operationStatus;
					using (NativeObject nativeObject = Reference.AttachNativeObject())
					{
						VNPI._s_root_GenericObject* objectPtr = (VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer();
						// The last argument is always 0 in this call.
						operationStatus = Module.M1Facade__ReviveSector(objectPtr, plasma.ToInt32(), 0);
					}
				}
				finally
				{
					Module.VnpiLeaveOperativeLock();
				}
			}

			[return: MarshalAs( UnmanagedType.U1 )]
			public unsafe bool StrokeRoot()
			{
				
				Module.VnpiEnterOperativeLock();
				
				uint operationStatus;
				
				using (NativeObject nativeObject = Reference.AttachNativeObject())
				{
					VNPI._s_root_GenericObject* objectPtr = (VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer();
					
					try
					{
						operationStatus = Module.M1Facade__LaunchFringe(objectPtr);
					}
					finally
					{
						// The lock is released here, before the using block disposes the attached
						// native object.
						Module.VnpiLeaveOperativeLock();
					}
				}
				
				// Status codes at or above 0xC0000000 count as success here; any lower code, zero
				// included, returns false.
				if (operationStatus >= 0xC0000000u)
				{
					return true;
				}
				
				return false;
			}
			
			[return: MarshalAs( UnmanagedType.U1 )]
			public unsafe bool StrokeNode(ObjectHandle symbolHandle, [MarshalAs(UnmanagedType.U1 )] bool readOnly)
			{
				
				Module.VnpiEnterOperativeLock();
				
				uint operationStatus;
				
				using (NativeObject nativeObject = Reference.AttachNativeObject())
				{
					VNPI._s_root_GenericObject* objectPtr = (VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer();
					
					try
					{
						// The read-only flag reaches the engine as 1 or 0, and the handle as a
						// 32-bit value.
						operationStatus = Module.M1Facade__CreateSymbol(objectPtr, symbolHandle.ToInt32(), readOnly ? 1 : 0);
					}
					finally
					{
						Module.VnpiLeaveOperativeLock();
					}
				}
				
				// 0xFFFFFFFC lies above 0xC0000000, so this check must run before the range test
				// below, or that code would be reported as success.
				if (operationStatus == 0xFFFFFFFC) 
				{
					return false;
				}
				if (operationStatus >= 0xC0000000u)
				{
					return true;
				}
				
				return false;
			}
			
			protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				base.Dispose(disposing);
			}

		#region Private delegate proxies
		#endregion

		#region Private methods
		#endregion

		#region Native callbacks
		#endregion

		#region Helper methods
		#endregion

	} // LFacade class

} // Namespace Caldezo.Runtime
