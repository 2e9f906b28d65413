/*
 * Gives named access to the domain's built-in attribute records as ObjectHandle values. Every
 * method calls Utilites.ResolveHandle with the same "Attributes" and "Name" arguments and differs
 * only in the final string, which picks the attribute. Nothing is cached: each call resolves
 * again, and the descriptors call these on every property get and set.
 */
namespace Caldezo.Management.Specialized
{
	public sealed class Concepts
	{

		/// <summary>
		/// The private constructor leaves only the static methods usable; no instance is ever
		/// created.
		/// </summary>
		private Concepts()
		{ }

		public static ObjectHandle PasswordAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "Password" );
		}

		public static ObjectHandle EmailAddressAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "EmailAddress" );
		}

		public static ObjectHandle HomePageURLAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "HomePageURL" );
		}

		public static ObjectHandle DisabledAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "Disabled" );
		}

		public static ObjectHandle InternalAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "Internal" );
		}

		public static ObjectHandle CreatedDateTimeAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "CreatedDateTime" );
		}

		public static ObjectHandle UpdatedDateTimeAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "UpdatedDateTime" );
		}

		/// <summary>
		/// Used by both the principal and the workgroup descriptors to reach their privilege
		/// selection containers.
		/// </summary>
		public static ObjectHandle SelectedPrivilegesAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "SelectedPrivileges" );
		}

		public static ObjectHandle SelectedWorkgroupsAttribute( Caldezo.Integrator.DomainContext context )
		{
			return Utilites.ResolveHandle( context, "Attributes", "Name", "SelectedWorkgroups" );
		}

	}

}
