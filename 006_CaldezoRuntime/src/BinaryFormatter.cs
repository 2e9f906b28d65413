/*
 * Adapts the .NET BinaryFormatter to the connector formatter interface and frames each object with
 * a kernel type marker. Serialize writes the SystemObject marker, then the binary-formatted
 * object, then lets an IPersistent component append its own data through the connector.
 * Deserialize checks the marker, rebuilds the object and hands the same stream to the component so
 * it can read that data back.
 */
using VNPI;
using System.IO;
using Caldezo;
using System.Runtime.Serialization.Formatters.Binary;

namespace Caldezo.Runtime
{
    internal class BinaryFormatter : IFormatter
    {
        protected System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter;

        public BinaryFormatter()
        {
            this.formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        }

        public virtual void Serialize(IConnector connector, System.IO.Stream stream, object component)
        {
            ObjectHandle kernelClass = KernelSerialTypeId.SystemObject;
            ObjectHandle.WriteTo(stream, kernelClass);
            (this.formatter as System.Runtime.Serialization.Formatters.Binary.BinaryFormatter).Serialize(stream, component);
            // Persistent data sits directly after the formatted object, so it must be read right
            // after deserializing. This side passes Inbound, while Deserialize passes Load.
            if (component != null)
            {
                IPersistent persistent = component as IPersistent;
                if (persistent != null)
                {
                    persistent.Serialize(SerializeDirection.Inbound, connector, stream);
                }
            }
        }

        /// <summary>
        /// Reads what Serialize wrote, in the same order: marker, object, then the persistent data.
        /// </summary>
        public virtual object Deserialize(IConnector connector, System.IO.Stream stream)
        {
            ObjectHandle kernelClass = ObjectHandle.ReadFrom(stream);
            // A wrong marker throws before any formatter read, so the stream has advanced only
            // past the marker.
            if (kernelClass != KernelSerialTypeId.SystemObject)
            {
                throw new NativeException(kernelClass, "Not a serialized system object.");
            }
            object component = this.formatter.Deserialize(stream);
            IPersistent persistent = component as IPersistent;
            if (persistent != null)
            {
                persistent.Serialize(SerializeDirection.Load, connector, stream);
            }
            return component;
        }
    }
}
