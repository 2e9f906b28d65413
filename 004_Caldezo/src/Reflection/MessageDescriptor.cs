/*
 * Member descriptor for messages, with a factory that creates its connector in a sector under
 * MessageDescriptorTypeId.
 */
using Caldezo.Runtime;
using Caldezo.Specialized;
using Caldezo.Data;

namespace Caldezo.Reflection
{
    public class MessageDescriptor : MemberDescriptor
    {
        public MessageDescriptor() : base() { }

        /// <summary>
        /// The returned connector is not disposed here, so disposing it is left to the caller.
        /// </summary>
        public static IConnector Create(NativeSector sector, ObjectHandle attrHandle)
        {
            return sector.CreateConnector(attrHandle, Concepts.MessageDescriptorTypeId);
        }
    }
}
