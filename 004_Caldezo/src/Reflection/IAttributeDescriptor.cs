/*
 * Declares an attribute descriptor's names, its attribute type as both a handle and a CLR type,
 * and a derived flag.
 */
using System;
using Caldezo.Runtime;
using Caldezo.Specialized;

namespace Caldezo.Reflection
{
    public interface IAttributeDescriptor
    {
        string Name { get; }
        string DisplayName { get; }
        ObjectHandle AttributeTypeIdHandle { get; set; }
        Type AttributeType { get; }
        IConnector GetTypeDescriptor();
        bool Derived { get; }
    }
}
