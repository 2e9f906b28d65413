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
    /// The static constructor runs before Register first touches these fields, so the handles
    /// always exist before they are registered.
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
      // The explicit cast throws InvalidCastException when the current object mother is not a
      // NativeMother, so registration needs the native factory installed first.
      NativeMother h = (NativeMother) ((Environment.Current.CurrentObjectMother));
      unsafe
      {
        
        IntPtr iptr_c1bb = new IntPtr((void*) Module.get_itbl_M1Neuron());
        // All three kinds share the InstanceComposite wrapper and differ only in handle and type
        // table.
        h.RegisterKernelClass(M1Neuron, typeof(InstanceComposite), iptr_c1bb);

        IntPtr iptr_c1bb2 = new IntPtr((void*) Module.get_itbl_M1Symbol());
        h.RegisterKernelClass(M1Symbol, typeof(InstanceComposite), iptr_c1bb2);

        IntPtr iptr_c1bb3 = new IntPtr((void*) Module.get_itbl_M1Sector());
        h.RegisterKernelClass(M1Master, typeof(InstanceComposite), iptr_c1bb3);
      }
    }

    #endregion
  }
}
