/*
 * Declares a keyed property store bound to a DomainContext, and the delegate for events that carry
 * DomainContextEventArgs.
 */
using System.Security.Permissions;
using Caldezo.Specialized;
using Caldezo.Runtime;
using Caldezo.Data;
using Caldezo.Reflection;

namespace Caldezo.Integrator
{
    public delegate void DomainContextEventHandler(object sender, DomainContextEventArgs e);

    public interface IContextProperties
    {
        bool ContainsProperty(object key);
        DomainContext DomainContext { get; }
        object this[object key] { get; set; }
    }
}
