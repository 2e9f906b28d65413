/*
 * Gives seven kernel object kinds fixed handles and registers each one with the current object
 * mother, binding the handle to a managed wrapper type and to its native interface table from
 * Module.
 */
using System;
using Caldezo;

namespace Caldezo.Runtime.Semiotics
{
    sealed public class KernelObjectKindId
    {
        static public readonly ObjectHandle M1Neuron;
        static public readonly ObjectHandle M1Sector;
        static public readonly ObjectHandle M1Symbol;
        static public readonly ObjectHandle M3Conjun;
        static public readonly ObjectHandle M3Disjun;
        static public readonly ObjectHandle M3Sector;
        static public readonly ObjectHandle M3Vertex;

        /// <summary>
        /// Runs once, before any of these fields is first read, and assigns consecutive handle
        /// values.
        /// </summary>
        unsafe static KernelObjectKindId()
        {
            M1Neuron = new ObjectHandle(44);
            M1Sector = new ObjectHandle(45);
            M1Symbol = new ObjectHandle(46);
            M3Conjun = new ObjectHandle(47);
            M3Disjun = new ObjectHandle(48);
            M3Sector = new ObjectHandle(49);
            M3Vertex = new ObjectHandle(50);
        }

        private KernelObjectKindId()
        {
        }

        /// <summary>
        /// After the first call, Register does nothing. It checks only whether M1Neuron already has
        /// a type, and if it does, it skips all seven registrations.
        /// </summary>
        public unsafe static void Register()
        {
            // Throws InvalidCastException if the current object mother is not a NativeMother.
            NativeMother objectMother = (NativeMother)Runtime.Environment.Current.CurrentObjectMother;
            if (objectMother.GetTypeOfKernelClass(M1Neuron) == null)
            {
                objectMother.RegisterKernelClass(M1Neuron, typeof(StreamComposite), new IntPtr(Module.get_itbl_M1Neuron()));
                objectMother.RegisterKernelClass(M1Sector, typeof(StreamComposite), new IntPtr(Module.get_itbl_M1Sector()));
                objectMother.RegisterKernelClass(M1Symbol, typeof(InstanceComposite), new IntPtr(Module.get_itbl_M1Symbol()));
                // M3Disjun, M3Conjun and M3Sector share the NativeWarden wrapper.
                objectMother.RegisterKernelClass(M3Disjun, typeof(NativeWarden), new IntPtr(Module.get_itbl_M3Disjun()));
                objectMother.RegisterKernelClass(M3Conjun, typeof(NativeWarden), new IntPtr(Module.get_itbl_M3Conjun()));
                objectMother.RegisterKernelClass(M3Sector, typeof(NativeWarden), new IntPtr(Module.get_itbl_M3Sector()));
                objectMother.RegisterKernelClass(M3Vertex, typeof(InstanceComposite), new IntPtr(Module.get_itbl_M3Vertex()));
            }
        }
    }
}
