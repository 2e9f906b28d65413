/*
 * Defines three kernel object kind handles, Stream, Warden and Scalar, each built once from a
 * fixed integer in the static constructor. The private constructor prevents instances.
 */
namespace Caldezo.Runtime
{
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
            KernelObjectKindId.Stream = new ObjectHandle(11);
            KernelObjectKindId.Warden = new ObjectHandle(9);
            KernelObjectKindId.Scalar = new ObjectHandle(8);
        }
    }
}
