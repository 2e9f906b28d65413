/*
 * Shares fixed object handles and a domain name across the Elex code: stream and vector handles,
 * packet types and an invoke reason, all set once in the static constructor.
 */
using Caldezo.Integrator;

namespace Caldezo.Elex.Specialized {
  public sealed class Concepts {
    public static readonly ObjectHandle ElexPrecedentStreamHandle;
    public static readonly ObjectHandle ElexDependentStreamHandle;
    public static readonly ObjectHandle ElexFirstActiveVectorHandle;
    public static readonly ObjectHandle ElexSecondActiveVectorHandle;
    public static readonly ObjectHandle ElexAMINPacketType;
    public static readonly ObjectHandle ElexAMAXPacketType;
    public static readonly ObjectHandle ElexANMINPacketType;
    public static readonly ObjectHandle ElexANMAXPacketType;
    static Concepts() {
      ElexPrecedentStreamHandle = new ObjectHandle(0x101);
      ElexDependentStreamHandle = new ObjectHandle(0x102);
      ElexFirstActiveVectorHandle = new ObjectHandle(0x103);
      ElexSecondActiveVectorHandle = new ObjectHandle(0x104);
      ElexAMINPacketType = new ObjectHandle(0x201);
      ElexAMAXPacketType = new ObjectHandle(0x202);
      ElexANMINPacketType = new ObjectHandle(0x203);
      ElexANMAXPacketType = new ObjectHandle(0x204);
      ElexInitLayerInvokeReason = new ObjectHandle(0x301);
      CaldezoExpertElexDomainName = "Caldezo.Expert.ElexApplication";
    }
    /// <summary>
    /// Private, so the class is only used through its static members.
    /// </summary>
    private Concepts() {
    }
    /// <summary>
    /// Looks the handle up on each call, by the row whose Name is "Precedents" in the context's
    /// Attributes, so the result depends on the given context; DependentsAttribute works the same
    /// way.
    /// </summary>
    public static ObjectHandle PrecedentsAttribute(DomainContext context) {
      return Management.Utilites.ResolveHandle(context, "Attributes", "Name", "Precedents");
    }
    public static ObjectHandle DependentsAttribute(DomainContext context) {
      return Management.Utilites.ResolveHandle(context, "Attributes", "Name", "Dependents");
    }
    public static readonly ObjectHandle ElexInitLayerInvokeReason;
    public static readonly string CaldezoExpertElexDomainName;
  }
}
