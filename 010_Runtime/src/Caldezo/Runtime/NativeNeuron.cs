/*
 * Wraps a native kernel layer: each method forwards to VNPI.KernelLayer with KernelObject as the
 * target, turning object handles into ints via ToInt32. Values are read and written per kernel
 * handle, and VnCalculate runs the layer over them.
 */
namespace Caldezo.Runtime
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;

    using Caldezo.Typedef;

    public sealed class NativeNeuron : NativeWarden
	{
        /// <summary>
        /// Adds no state of its own; all four arguments go unchanged to NativeWarden. The U1
        /// attribute marshals the exclusive flag as a single byte.
        /// </summary>
        public NativeNeuron(
            [In] IReference reference,
            [In, MarshalAs(UnmanagedType.U1)] bool exclusive,
            [In] Caldezo.ObjectHandle objectPlasma,
            [In] Caldezo.ObjectHandle parentGround
        ) : base(
            reference,
            exclusive,
            objectPlasma,
            parentGround
            )
        {
        }

        public void VnSetType(Caldezo.ObjectHandle kernel, Caldezo.ObjectHandle packetType)
        {
            // Both the kernel and the packet type cross the native boundary as plain int handles.
            VNPI.KernelLayer.SetType(KernelObject, kernel.ToInt32(), packetType.ToInt32());
        }

        public void VnSetValue(Caldezo.ObjectHandle kernel, int value)
        {
            VNPI.KernelLayer.SetValue(KernelObject, kernel.ToInt32(), value);
        }

        /// <summary>
        /// Returns the kernel's stored int as reported by the native layer, with no caching here.
        /// </summary>
        public int VnGetValue(Caldezo.ObjectHandle kernel)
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
