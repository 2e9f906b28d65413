/*
 * Wraps a native facade object of a workspace and forwards each call to a native Module function.
 * Each method attaches the native object from Reference inside a using block, casts its pointer
 * and passes it with plain int handles. The sector and stroke calls hold the operative lock, which
 * is entered before the call and left in a finally block. CreateInstance stores the workspace that
 * CreateSector later draws sequence handles from. StrokeNode(char) resolves the character to a
 * symbol handle and then runs the handle overload.
 */
using System;
using Caldezo;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Caldezo.Runtime {
	
	public class LFacade:InstanceDiaphragm, ISemiotics	{
		#region Constructors

		/// <summary>
		/// The exclusive flag goes straight to the base class; CreateInstance always passes false.
		/// </summary>
		internal LFacade(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive) : base (reference, exclusive)
		{
		}

		/// <summary>
		/// A facade over the semiotic sectors of the workspace; CreateSector or ReviveSector picks one.
		/// </summary>
		public static unsafe LFacade CreateInstance(IWorkspace workspace)
		{
			// The workspace is assigned after construction, so a facade built directly through the
			// internal constructor keeps a null m_Workspace, and CreateSector on it throws
			// NullReferenceException.
			LFacade facade = new LFacade(new DirectReference(Module.CreateFacade(workspace, 0)), false);
			facade.m_Workspace = workspace;
			return facade;
		}

		#endregion

		#region Nested types declarations
		#endregion

		#region Delegate members declarations
		#endregion

		#region Field members declarations
		/// <summary>
		/// In the shown code this is set only by CreateInstance, and CreateSector reads it.
		/// </summary>
		internal IWorkspace m_Workspace;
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

			/// <summary>
			/// The handle is taken from the workspace before the lock is entered and is returned
			/// unchanged, so the caller can later hand the same handle to ReviveSector.
			/// </summary>
			public unsafe ObjectHandle CreateSector()
			{
				ObjectHandle plasma = m_Workspace.NextSequence();
				Module.VnpiEnterOperativeLock();
				try
				{
					using (NativeObject nativeObject = Reference.AttachNativeObject())
						Module.M1Facade__CreateSector((VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer(), plasma.ToInt32());
				}
				finally
				{
					Module.VnpiLeaveOperativeLock();
				}
				return plasma;
			}

			/// <summary>
			/// The text object of the text, made unless readOnly; the same text gives the same handle.
			/// </summary>
			public unsafe ObjectHandle[] ParseToken(string text, [MarshalAs(UnmanagedType.U1)] bool readOnly)
			{
				using (NativeObject nativeObject = Reference.AttachNativeObject())
				{
					// Each int from the native matrix becomes one ObjectHandle in the same order;
					// an empty result gives an empty array.
					int[] handles = Module.Matrix((VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer()).ParseToken(text, readOnly);
					ObjectHandle[] res = new ObjectHandle[handles.Length];
					for (int i = 0; i < handles.Length; i++)
						res[i] = new ObjectHandle(handles[i]);
					return res;
				}
			}

			/// <summary>
			/// Any object of the workspace by its ground handle: the texts, and the components that use them.
			/// </summary>
			public unsafe IComposite AttachConnector(ObjectHandle ground)
			{
				using (NativeObject nativeObject = Reference.AttachNativeObject())
					return Module.AttachFacadeObject((VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer(), ground.ToInt32());
			}

			/// <summary>
			/// Steps the fringe over the symbol of the character.
			/// </summary>
			[return: MarshalAs( UnmanagedType.U1 )]
			public unsafe bool StrokeNode(char ch, [MarshalAs(UnmanagedType.U1 )] bool readOnly)
			{
				// The native call writes the symbol through &symbol, and its pointer value is cast
				// to int to form the handle. The resolve step runs without the operative lock;
				// only the handle overload takes it.
				void* symbol = null;
				using (NativeObject nativeObject = Reference.AttachNativeObject())
					Module.M1Facade__ResolveChar((VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer(), ch, &symbol, readOnly ? 1 : 0);
				return StrokeNode(new ObjectHandle((int)symbol), readOnly);
			}

			/// <summary>
			/// The text objects whose text ends at the fringe.
			/// </summary>
			public unsafe ObjectHandle[] SelectWave()
			{
				using (NativeObject nativeObject = Reference.AttachNativeObject())
				{
					int[] handles = Module.Matrix((VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer()).ObtainFringe();
					ObjectHandle[] res = new ObjectHandle[handles.Length];
					for (int i = 0; i < handles.Length; i++)
						res[i] = new ObjectHandle(handles[i]);
					return res;
				}
			}

		#endregion // Public methods and operators

			/// <summary>
			/// Passes the plasma handle with 0 under the operative lock and returns nothing to the
			/// caller.
			/// </summary>
			public unsafe void ReviveSector(ObjectHandle plasma)
			{
				Module.VnpiEnterOperativeLock();
				
				try
				{
					
					uint operationStatus;
					using (NativeObject nativeObject = Reference.AttachNativeObject())
					{
						VNPI._s_root_GenericObject* objectPtr = (VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer();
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
				
				try
				{
					using (NativeObject nativeObject = Reference.AttachNativeObject())
					{
						VNPI._s_root_GenericObject* objectPtr = (VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer();
						
						operationStatus = Module.M1Facade__LaunchFringe(objectPtr);
					}
				}
				finally
				{
					// The lock is released here, after the using block has disposed the attached
					// native object, and also when attaching it throws.
					Module.VnpiLeaveOperativeLock();
				}
				
				// Only a status from 0xC0000000 up maps to true; for example 0 and 0x7FFFFFFF both
				// give false.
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
				
				try
				{
					using (NativeObject nativeObject = Reference.AttachNativeObject())
					{
						VNPI._s_root_GenericObject* objectPtr = (VNPI._s_root_GenericObject*)nativeObject.ObjectIntPtr.ToPointer();
						
						operationStatus = Module.M1Facade__CreateSymbol(objectPtr, symbolHandle.ToInt32(), readOnly ? 1 : 0);
					}
				}
				finally
				{
					Module.VnpiLeaveOperativeLock();
				}
				
				// This check must come before the range test, because 0xFFFFFFFC also lies above
				// 0xC0000000. That status gives false, while 0xC0000001 gives true.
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
			
			/// <summary>
			/// Adds nothing of its own; the release of the native reference is left entirely to the
			/// base class.
			/// </summary>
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
