namespace Caldezo.Runtime
{
    /// <summary>
    /// Markers written before a serialized component, naming how it was written.
    /// </summary>
    public sealed class KernelSerialTypeId
    {
        public static readonly ObjectHandle SystemObject = new ObjectHandle(1);

        private KernelSerialTypeId()
        {
        }
    }
}
