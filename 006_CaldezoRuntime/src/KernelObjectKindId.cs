namespace Caldezo.Runtime
{
    /// <summary>
    /// Fixed kernel handles that identify object kinds; the numbers have to match what the kernel
    /// uses.
    /// </summary>
    public sealed class KernelObjectKindId
    {
        public static readonly ObjectHandle Stream;
        public static readonly ObjectHandle Warden;
        public static readonly ObjectHandle Scalar;
        private KernelObjectKindId()
        {
        }
        static KernelObjectKindId()
        {
            ObjectHandle h = default(ObjectHandle);
            h = new ObjectHandle(11);
            KernelObjectKindId.Stream = h;
            ObjectHandle h2 = default(ObjectHandle);
            h2 = new ObjectHandle(9);
            KernelObjectKindId.Warden = h2;
            ObjectHandle h3 = default(ObjectHandle);
            h3 = new ObjectHandle(8);
            KernelObjectKindId.Scalar = h3;
        }
    }
}
