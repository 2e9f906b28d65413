/*
 * Declares native entry points of the VNCLR library: two return native class tables, and two enter
 * and leave a lock.
 */
using System.Runtime.InteropServices;
using System.Security;
using Caldezo;
using Caldezo.Runtime;
using Caldezo.Runtime.Extension;
using VNPI;

internal class Module
{
    /// <summary>
    /// KernelObjectKindId.Register wraps the returned pointer in an IntPtr;
    /// SuppressUnmanagedCodeSecurity skips the per-call permission stack walk.
    /// </summary>
    [DllImport(UserLibSpec.VNCLR, CallingConvention = UserLibSpec.VNCLR_CODE)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe _s_itbl_GenericObject *get_itbl_VNLayer();

    [DllImport(UserLibSpec.VNCLR, CallingConvention = UserLibSpec.VNCLR_CODE)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe _s_itbl_GenericObject *get_itbl_VNKernel();

    [DllImport(UserLibSpec.VNCLR, CallingConvention = UserLibSpec.VNCLR_CODE)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void VnpiEnterOperativeLock();

    [DllImport(UserLibSpec.VNCLR, CallingConvention = UserLibSpec.VNCLR_CODE)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void VnpiLeaveOperativeLock();
}
