/*
 * Registers three native kernel classes with the current object mother. Each class pairs a fixed
 * object handle, created once in the static constructor, with a type table pointer from Module,
 * and each uses InstanceComposite.
 */
using System;

namespace Caldezo.Runtime.Extension
{
public sealed unsafe class KernelObjectKindId
  {
    #region Members

    private static readonly ObjectHandle M1Neuron;
    private static readonly ObjectHandle M1Symbol;
    private static readonly ObjectHandle M1Master;

    #endregion

    #region Ctors

    private KernelObjectKindId() {}

    /// <summary>
    /// Runs once before first use, so every Register call passes the same three handle instances.
    /// </summary>
    static KernelObjectKindId()
    {
      M1Neuron = new ObjectHandle(44);
      M1Symbol = new ObjectHandle(43);
      M1Master = new ObjectHandle(45);
    }

    #endregion
    #region Public Methods

    public static void Register()
    {
      // The cast throws InvalidCastException before any registration if the current mother is not
      // a NativeMother.
      NativeMother mother = (NativeMother)Environment.Current.CurrentObjectMother;
      unsafe
      {
        
        IntPtr neuronClass = new IntPtr((void*) Module.get_itbl_M1Neuron());
        mother.RegisterKernelClass(M1Neuron, typeof(InstanceComposite), neuronClass);

        IntPtr symbolClass = new IntPtr((void*) Module.get_itbl_M1Symbol());
        mother.RegisterKernelClass(M1Symbol, typeof(InstanceComposite), symbolClass);

        IntPtr sectorClass = new IntPtr((void*) Module.get_itbl_M1Sector());
        mother.RegisterKernelClass(M1Master, typeof(InstanceComposite), sectorClass);
      }
    }

    #endregion
  }
}
