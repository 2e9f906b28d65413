/*
 * Wraps a native kernel layer as a managed object and registers the native kinds with the runtime.
 * ExpertNeuron forwards each call to VNPI.KernelLayer with its own KernelObject. Register binds
 * kind 31 to NativeWarden and kind 32 to ExpertNeuron, each with a native table from Module.
 */
using System;
using Caldezo;
using System.Runtime.InteropServices;

namespace Caldezo.Runtime
{
    public sealed class ExpertNeuron
       : NativeWarden
    {
        public ExpertNeuron(IReference reference,
            [MarshalAs(UnmanagedType.U1)]bool exclusive,
            ObjectHandle objectPlasma, ObjectHandle parentGround)
            : base(reference, exclusive, objectPlasma, parentGround)
        {
        }

        public void VnSetType(ObjectHandle kernel, ObjectHandle packetType)
        {
            // Both handles cross as ints via ToInt32; the layer itself is identified by the
            // inherited KernelObject.
            VNPI.KernelLayer.SetType(KernelObject, kernel.ToInt32(), packetType.ToInt32());
        }

        public void VnSetValue(ObjectHandle kernel, int value)
        {
            VNPI.KernelLayer.SetValue(KernelObject, kernel.ToInt32(), value);
        }

        public int VnGetValue(ObjectHandle kernel)
        {
            return VNPI.KernelLayer.GetValue(KernelObject, kernel.ToInt32());
        }

        /// <summary>
        /// One pass of the layer; returns how many kernel values changed.
        /// </summary>
        public int VnCalculate()
        {
            return VNPI.KernelLayer.Calculate(KernelObject);
        }
    }
}

namespace Caldezo.Runtime.Extension
{
    using Caldezo.Runtime;

    /// <summary>
    /// Class registration specified by VNCLR
    /// </summary>

    public sealed class KernelObjectKindId
    {
        unsafe public static void Register()
        {
            // The cast throws InvalidCastException if the current mother is not a NativeMother.
            NativeMother mother = (NativeMother)Environment.Current.CurrentObjectMother;
            IntPtr p_vtbl_kernel, p_vtbl_proxy;
            p_vtbl_proxy = new IntPtr(Module.get_itbl_VNLayer());
            p_vtbl_kernel = new IntPtr(Module.get_itbl_VNKernel());
            // Here ExpertNeuron names the handle field (32), while typeof(ExpertNeuron) names the
            // class; the layer kind gets the proxy table.
            mother.RegisterKernelClass(KernelNeuron, typeof(NativeWarden), p_vtbl_kernel);
            mother.RegisterKernelClass(ExpertNeuron, typeof(ExpertNeuron), p_vtbl_proxy);
        }
        public static readonly ObjectHandle KernelNeuron = new ObjectHandle(31);
        public static readonly ObjectHandle ExpertNeuron = new ObjectHandle(32);
        /// <summary>
        /// Static initializers run in textual order, so these aliases must stay below the fields
        /// they copy or they would hold the default handle.
        /// </summary>
        public static readonly ObjectHandle Kernel = KernelNeuron;
        public static readonly ObjectHandle Layer = ExpertNeuron;
        KernelObjectKindId() { }
    }
}
