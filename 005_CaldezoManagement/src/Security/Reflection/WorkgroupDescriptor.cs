/*
 * Describes a workgroup member and adds one accessor for the container of privileges selected for
 * it, resolved by name through Concepts in the current DomainContext.
 */
using Caldezo;
using Caldezo.Reflection;
using Caldezo.Management;
using Caldezo.Management.Specialized;


namespace Caldezo.Management.Security.Reflection
{
	public class WorkgroupDescriptor : Caldezo.Reflection.MemberDescriptor
	{

		public WorkgroupDescriptor()
			: base()
		{
		}

		public Caldezo.Runtime.NativeWarden GetSelectedPrivilegesVector()
		{
			return GetAttributeContainer( Caldezo.Management.Specialized.Concepts.SelectedPrivilegesAttribute( DomainContext ) ) as Caldezo.Runtime.NativeWarden;
		}

	}

}
