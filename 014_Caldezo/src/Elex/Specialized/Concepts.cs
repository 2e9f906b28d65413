using Caldezo.Integrator;
using Caldezo.Typedef;

namespace Caldezo.Elex.Specialized {
  /// <summary>
  /// Holds the handles and names shared by the rule compiler. It has only static members and a
  /// private constructor, so it is never instantiated.
  /// </summary>
  public sealed class Concepts {
    public static readonly ObjectHandle ElexPrecedentStreamHandle;
    public static readonly ObjectHandle ElexDependentStreamHandle;
    public static readonly ObjectHandle ElexFirstActiveVectorHandle;
    public static readonly ObjectHandle ElexSecondActiveVectorHandle;
    public static readonly ObjectHandle ElexAMINPacketType;
    public static readonly ObjectHandle ElexAMAXPacketType;
    public static readonly ObjectHandle ElexANMINPacketType;
    public static readonly ObjectHandle ElexANMAXPacketType;
    private Concepts() {
    }
    /// <summary>
    /// The attribute handle is looked up by name in the "Attributes" table on every call, so it is
    /// never cached.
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
