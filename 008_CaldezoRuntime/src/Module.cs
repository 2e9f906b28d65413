/*
 * Binds the managed runtime to native kernel functions and provides the managed half of an invoke
 * bridge. Every entry named in the Type__Method form takes a raw native object pointer as p0.
 * HFacade gets that pointer from a NativeObject and wraps the calls that change state between
 * VnpiEnterOperativeLock and VnpiLeaveOperativeLock. The get_itbl_ functions return native
 * interface tables, and KernelObjectKindId.Register pairs each one with a managed wrapper type.
 * M1InvokeBridge__init and M1InvokeBridge__Invoke share one 32-bit slot inside the native object,
 * and a native call reaches a managed callback handler through that slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Marking the class unsafe lets every member use raw pointers without a per-member modifier, and
/// internal keeps these entry points inside the assembly.
/// </summary>
unsafe internal class Module
{
    /// <summary>
    /// MethodImplOptions.Unmanaged marks a method as native code with no managed body. PreserveSig
    /// passes its UInt32 or pointer result back unchanged instead of converting it to an exception.
    /// Every extern below carries this same pair. This entry returns M3Vertex's interface table,
    /// which Register wraps in an IntPtr.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M3Vertex();

    /// <summary>
    /// Register binds the M3Sector table to the NativeWarden wrapper, as it does for the M3Conjun
    /// and M3Disjun tables below.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M3Sector();

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M3Conjun();

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M3Disjun();

    /// <summary>
    /// M1Symbol's table goes to InstanceComposite, and the M1Sector and M1Neuron tables that follow
    /// go to StreamComposite.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M1Symbol();

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M1Sector();

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M1Neuron();

    /// <summary>
    /// Releases the lock taken by VnpiEnterOperativeLock. HFacade calls it from a finally block, so
    /// the lock is released even when the native call between the two throws.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void VnpiLeaveOperativeLock();

    /// <summary>
    /// SpecialName flags this as a constructor-like entry. It sets up the object at p0 and is given
    /// a second native object as p1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SpecialName]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__ctor(VNPI._s_root_GenericObject* p0, VNPI._s_root_GenericObject* p1);

    /// <summary>
    /// Must be paired with VnpiLeaveOperativeLock. In HFacade, each enter comes just before a try
    /// block whose finally calls leave, around CreateSector, ReviveSector and DeposeMatrix.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void VnpiEnterOperativeLock();

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M2Facade();

    /// <summary>
    /// Takes a character as a 16-bit unit plus a pointer-to-pointer the native side can write
    /// through. The M1 and M3 facades declare the same shape, so each facade level has its own
    /// character entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__ResolveChar(VNPI._s_root_GenericObject* p0, UInt16 p1, void** p2, Int32 p3);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__CreateSector(VNPI._s_root_GenericObject* p0, void** p1);

    /// <summary>
    /// Takes the sector as a plain void*. HFacade.ReviveSector builds it by casting the plasma
    /// handle's integer value to a pointer, and sets m_MatrixCreated only after this call returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__ReviveSector(VNPI._s_root_GenericObject* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__CreateStroke(VNPI._s_root_GenericObject* p0, Int32 p1, void** p2);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__CreateMatrix(VNPI._s_root_GenericObject* p0);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__CreateSymbolDirect(VNPI._s_root_GenericObject* p0, Int32 p1, Int32 p2, Int32 p3, void* p4, UInt16 p5, void** p6);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__LocateVertex(VNPI._s_root_GenericObject* p0, void* p1, void* p2, Int32 p3, VNPI._s_vnlt_m2_vertex** p4);

    /// <summary>
    /// Takes three untyped pointers, an Int32 and a native signal structure. M3Facade__RestoreTrack
    /// declares the identical signature.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__RestoreTrack(VNPI._s_root_GenericObject* p0, void* p1, void* p2, void* p3, Int32 p4, VNPI._s_vnpi_signal* p5);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M1InvokeBridge();

    /// <summary>
    /// HFacade.Dispose calls this only while m_MatrixCreated is set. It clears the flag inside the
    /// lock before the call, so a second Dispose does not call it again.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__DeposeMatrix(VNPI._s_root_GenericObject* p0);

    /// <summary>
    /// Takes the characters as a UInt16* buffer, another native object as p4, and a
    /// pointer-to-pointer as p6. The M3 facade has the same signature.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__CreateStringLinear(VNPI._s_root_GenericObject* p0, Int32 p1, void* p2, void* p3, VNPI._s_root_GenericObject* p4, UInt16* p5, void** p6);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 WideStringLength(UInt16* p0);

    /// <summary>
    /// A constructor-like entry for the object at p0. It is given a 16-bit character buffer and two
    /// UInt32 values.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SpecialName]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1WideStringBuffer__ctor(VNPI._s_root_GenericObject* p0, UInt16* p1, UInt32 p2, UInt32 p3);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M1WideStringBuffer();

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M2Facade__CreateStringDirect(VNPI._s_root_GenericObject* p0, Int32 p1, Int32 p2, void* p3, VNPI._s_root_GenericObject* p4, void** p5);

    /// <summary>
    /// M1Facade's constructor entry takes one extra native object, while M3Facade's entry below
    /// takes two.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SpecialName]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1Facade__ctor(VNPI._s_root_GenericObject* p0, VNPI._s_root_GenericObject* p1);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M1Facade();

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1Facade__CreateSector(VNPI._s_root_GenericObject* p0, void** p1);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1Facade__ReviveSector(VNPI._s_root_GenericObject* p0, void* p1, Int32 p2);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1Facade__LaunchFringe(VNPI._s_root_GenericObject* p0);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1Facade__CreateSymbol(VNPI._s_root_GenericObject* p0, void* p1, Int32 p2);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1Facade__ResolveChar(VNPI._s_root_GenericObject* p0, UInt16 p1, void** p2, Int32 p3);

    /// <summary>
    /// Takes back an untyped block in the same void* form that VnpiActiveMemoryAlloc returns.
    /// Nothing in this class ties the two calls together, so whoever gets a block must hand it back
    /// here.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 VnpiActiveMemoryFree(void* p0);

    /// <summary>
    /// Takes a UInt32 and an Int32 and returns an untyped pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void* VnpiActiveMemoryAlloc(UInt32 p0, Int32 p1);

    /// <summary>
    /// Besides the facade object, takes a UInt32* and a void**, both pointers the native side can
    /// write through.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1Facade__ObtainFringe(VNPI._s_root_GenericObject* p0, UInt32* p1, void** p2);

    /// <summary>
    /// Takes a 16-bit character buffer and an Int32, where the M2 and M3 string entries add extra
    /// native objects.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M1Facade__CreateString(VNPI._s_root_GenericObject* p0, UInt16* p1, Int32 p2);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SpecialName]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__ctor(VNPI._s_root_GenericObject* p0, VNPI._s_root_GenericObject* p1, VNPI._s_root_GenericObject* p2);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static VNPI._s_itbl_GenericObject* get_itbl_M3Facade();

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__ResolveChar(VNPI._s_root_GenericObject* p0, UInt16 p1, void** p2, Int32 p3);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__CreateSector(VNPI._s_root_GenericObject* p0, void** p1);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__ReviveSector(VNPI._s_root_GenericObject* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__CreateFringe(VNPI._s_root_GenericObject* p0, Int32 p1, void** p2);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__CreateRegion(VNPI._s_root_GenericObject* p0);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__CreateSymbolDirect(VNPI._s_root_GenericObject* p0, Int32 p1, Int32 p2, Int32 p3, void* p4, UInt16 p5, void** p6);

    /// <summary>
    /// Takes a native linked-list item. M3Vertex__SelectTriple below takes the same item type plus
    /// a UInt32*.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__DeposeGridCopy(VNPI._s_root_GenericObject* p0, VNPI._s_vnpi_ll_item* p1);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__DetachVertex(VNPI._s_root_GenericObject* p0, void* p1, void* p2, VNPI._s_root_GenericObject* p3);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Vertex__SelectTriple(VNPI._s_root_GenericObject* p0, VNPI._s_vnpi_ll_item* p1, UInt32* p2);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__AttachVertex(VNPI._s_root_GenericObject* p0, void* p1, void* p2, VNPI._s_root_GenericObject** p3);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__RestoreTrack(VNPI._s_root_GenericObject* p0, void* p1, void* p2, void* p3, Int32 p4, VNPI._s_vnpi_signal* p5);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__DeposeRegion(VNPI._s_root_GenericObject* p0);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__CreateStringLinear(VNPI._s_root_GenericObject* p0, Int32 p1, void* p2, void* p3, VNPI._s_root_GenericObject* p4, UInt16* p5, void** p6);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static UInt32 M3Facade__CreateStringDirect(VNPI._s_root_GenericObject* p0, Int32 p1, Int32 p2, void* p3, VNPI._s_root_GenericObject* p4, void** p5);

    /// <summary>
    /// Prepares a bridge object by zeroing the Int32 at byte offset 4, which is the slot
    /// M1InvokeBridge__Invoke later reads as a GCHandle. Until a handle is stored there, Invoke
    /// cannot reach a handler.
    /// </summary>
    public static UInt32 M1InvokeBridge__init(VNPI._s_root_GenericObject* _object)
    {
        *((Int32*)((Byte*)_object + 4)) = 0;
        return UInt32.MaxValue;
    }

    /// <summary>
    /// Forwards a native call to a managed handler. Opcode, Length and Ticket pass through
    /// untouched, and the handler's UInt32 is returned as it is.
    /// </summary>
    public static UInt32 M1InvokeBridge__Invoke(VNPI._s_root_GenericObject* _object, UInt32 Opcode, UInt32 Length, void* Ticket)
    {
        IntPtr ptr = default(IntPtr);
        // Reads the 32-bit slot at byte offset 4, the same one that init cleared, and widens it to
        // an IntPtr.
        ptr = new IntPtr(*((Int32*)((Byte*)_object + 4)));
        // The explicit conversion rebuilds the GCHandle from its IntPtr form. If the slot is still
        // zero, as init leaves it, the conversion throws InvalidOperationException.
        GCHandle handle = (GCHandle)ptr;
        // The as cast yields null when the target is not a VnpiInvokeCallbackHandler, and the call
        // then throws NullReferenceException. The stored handle must therefore refer to that
        // handler type.
        return (handle.Target as Caldezo.Runtime.PrivateImplementation.VnpiInvokeCallbackHandler).Invoke(Opcode, Length, Ticket);
    }
}
