/*
 * Exposes a principal's stored attributes as typed .NET properties on top of MemberDescriptor.
 * Each accessor asks Concepts for the attribute's handle in the descriptor's DomainContext. It
 * then reads or writes the value through the inherited GetAttributeComponent and
 * SetAttributeComponent, or fetches the container of selected workgroups or privileges. Nothing is
 * cached, so every get or set resolves the handle again, and DomainContext must be usable before
 * any member is touched.
 */
using System;

using Caldezo;
using Caldezo.Reflection;
using Caldezo.Management;
using Caldezo.Management.Specialized;


namespace Caldezo.Management.Security.Reflection
{

	public class PrincipalDescriptor : Caldezo.Reflection.MemberDescriptor
	{

		public PrincipalDescriptor()
			: base()
		{
		}

		public System.String Password
		{
			get
			{
				// Convert.ToString turns a null or DBNull value into an empty string, so callers
				// never receive null from this getter.
				return Convert.ToString( GetAttributeComponent( Caldezo.Management.Specialized.Concepts.PasswordAttribute( DomainContext ) ) );
			}

			set
			{
				SetAttributeComponent( Caldezo.Management.Specialized.Concepts.PasswordAttribute( DomainContext ), value );
			}
		}

		public Caldezo.Runtime.NativeWarden GetSelectedWorkgroupsVector()
		{
			// The as cast yields null when the container is absent or is not a NativeWarden, so
			// callers must check the result before using it.
			return GetAttributeContainer( Caldezo.Management.Specialized.Concepts.SelectedWorkgroupsAttribute( DomainContext ) ) as Caldezo.Runtime.NativeWarden;
		}

		public Caldezo.Runtime.NativeWarden GetSelectedPrivilegesVector()
		{
			return GetAttributeContainer( Caldezo.Management.Specialized.Concepts.SelectedPrivilegesAttribute( DomainContext ) ) as Caldezo.Runtime.NativeWarden;
		}

		public System.String EmailAddress
		{
			get
			{
				return Convert.ToString( GetAttributeComponent( Caldezo.Management.Specialized.Concepts.EmailAddressAttribute( DomainContext ) ) );
			}

			set
			{
				SetAttributeComponent( Caldezo.Management.Specialized.Concepts.EmailAddressAttribute( DomainContext ), value );
			}
		}

		public System.String HomePageURL
		{
			get
			{
				return Convert.ToString( GetAttributeComponent( Caldezo.Management.Specialized.Concepts.HomePageURLAttribute( DomainContext ) ) );
			}

			set
			{
				SetAttributeComponent( Caldezo.Management.Specialized.Concepts.HomePageURLAttribute( DomainContext ), value );
			}
		}

		public System.Boolean Disabled
		{
			get
			{
				object value = GetAttributeComponent( Caldezo.Management.Specialized.Concepts.DisabledAttribute( DomainContext ) );
				// An unset or database-null flag reads as false; any other value goes through
				// Convert.ToBoolean, which throws if it cannot be converted.
				if ( value == null || Convert.IsDBNull( value ) ) return false;
				return Convert.ToBoolean( value );
			}

			set
			{
				SetAttributeComponent( Caldezo.Management.Specialized.Concepts.DisabledAttribute( DomainContext ), value );
			}
		}

		public System.Boolean Internal
		{
			get
			{
				object value = GetAttributeComponent( Caldezo.Management.Specialized.Concepts.InternalAttribute( DomainContext ) );
				if ( value == null || Convert.IsDBNull( value ) ) return false;
				return Convert.ToBoolean( value );
			}

			set
			{
				SetAttributeComponent( Caldezo.Management.Specialized.Concepts.InternalAttribute( DomainContext ), value );
			}
		}

		public System.DateTime CreatedDateTime
		{
			get
			{
				object value = GetAttributeComponent( Caldezo.Management.Specialized.Concepts.CreatedDateTimeAttribute( DomainContext ) );
				// DateTime.MinValue stands for a timestamp that was never stored, so callers can
				// test for it instead of handling a conversion error.
				if ( value == null || Convert.IsDBNull( value ) ) return DateTime.MinValue;
				return Convert.ToDateTime( value );
			}

			set
			{
				SetAttributeComponent( Caldezo.Management.Specialized.Concepts.CreatedDateTimeAttribute( DomainContext ), value );
			}
		}

		public System.DateTime UpdatedDateTime
		{
			get
			{
				object value = GetAttributeComponent( Caldezo.Management.Specialized.Concepts.UpdatedDateTimeAttribute( DomainContext ) );
				// Same null handling as CreatedDateTime: a missing value comes back as
				// DateTime.MinValue.
				if ( value == null || Convert.IsDBNull( value ) ) return DateTime.MinValue;
				return Convert.ToDateTime( value );
			}

			set
			{
				SetAttributeComponent( Caldezo.Management.Specialized.Concepts.UpdatedDateTimeAttribute( DomainContext ), value );
			}
		}

	}

}
