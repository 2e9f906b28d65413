/*
 * Describes a privilege member; it adds no attributes of its own and relies entirely on
 * MemberDescriptor.
 */
using Caldezo;
using Caldezo.Reflection; 
using Caldezo.Management;
using Caldezo.Management.Specialized;


namespace Caldezo.Management.Security.Reflection
{
	public class PrivilegeDescriptor : Caldezo.Reflection.MemberDescriptor
	{

		public PrivilegeDescriptor()
			: base()
		{
		}
	}

}
