using System;
using Caldezo;

namespace Caldezo.Runtime.Semiotics
{
    /// <summary>
    /// Fixed ObjectHandle ids for the engine's kernel object kinds, 44 through 50. They are set
    /// once and bound to managed wrapper types by Register.
    /// </summary>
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
        /// The static constructor fills every field before the first access, so Register always
        /// sees non-default handles.
        /// </summary>
        unsafe static KernelObjectKindId()
        {
            ObjectHandle handle = default(ObjectHandle);
            handle = new ObjectHandle(44);
            M1Neuron = handle;
            ObjectHandle handle0 = default(ObjectHandle);
            handle0 = new ObjectHandle(45);
            M1Sector = handle0;
            ObjectHandle handle1 = default(ObjectHandle);
            handle1 = new ObjectHandle(46);
            M1Symbol = handle1;
            ObjectHandle handle2 = default(ObjectHandle);
            handle2 = new ObjectHandle(47);
            M3Conjun = handle2;
            ObjectHandle handle3 = default(ObjectHandle);
            handle3 = new ObjectHandle(48);
            M3Disjun = handle3;
            ObjectHandle handle4 = default(ObjectHandle);
            handle4 = new ObjectHandle(49);
            M3Sector = handle4;
            ObjectHandle handle5 = default(ObjectHandle);
            handle5 = new ObjectHandle(50);
            M3Vertex = handle5;
        }

        /// <summary>
        /// Private so no instances exist; only the static members are used.
        /// </summary>
        private KernelObjectKindId()
        {
        }

        public unsafe static void Register()
        {
            NativeMother objectMother = null;
            // The current object mother must be a NativeMother, or this cast throws
            // InvalidCastException.
            objectMother = (NativeMother)Runtime.Environment.Current.CurrentObjectMother;
            // Only M1Neuron is checked. Once it has a type, the whole block is skipped, so repeat
            // calls never register any kind a second time.
            if (objectMother.GetTypeOfKernelClass(M1Neuron) == null)
            {
                IntPtr ptr = default(IntPtr);
                ptr = new IntPtr(Module.get_itbl_M1Neuron());
                // Neurons and sectors of M1 wrap as StreamComposite, symbols and vertices as
                // InstanceComposite, and M3 conjunctions, disjunctions and sectors as
                // NativeWarden.
                objectMother.RegisterKernelClass(M1Neuron, typeof(StreamComposite), ptr);
                IntPtr ptr0 = default(IntPtr);
                ptr0 = new IntPtr(Module.get_itbl_M1Sector());
                objectMother.RegisterKernelClass(M1Sector, typeof(StreamComposite), ptr0);
                IntPtr ptr1 = default(IntPtr);
                ptr1 = new IntPtr(Module.get_itbl_M1Symbol());
                objectMother.RegisterKernelClass(M1Symbol, typeof(InstanceComposite), ptr1);
                IntPtr ptr2 = default(IntPtr);
                ptr2 = new IntPtr(Module.get_itbl_M3Disjun());
                objectMother.RegisterKernelClass(M3Disjun, typeof(NativeWarden), ptr2);
                IntPtr ptr3 = default(IntPtr);
                ptr3 = new IntPtr(Module.get_itbl_M3Conjun());
                objectMother.RegisterKernelClass(M3Conjun, typeof(NativeWarden), ptr3);
                IntPtr ptr4 = default(IntPtr);
                ptr4 = new IntPtr(Module.get_itbl_M3Sector());
                objectMother.RegisterKernelClass(M3Sector, typeof(NativeWarden), ptr4);
                IntPtr ptr5 = default(IntPtr);
                ptr5 = new IntPtr(Module.get_itbl_M3Vertex());
                objectMother.RegisterKernelClass(M3Vertex, typeof(InstanceComposite), ptr5);
            }
        }
    }
}
