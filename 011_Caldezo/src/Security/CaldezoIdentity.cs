using System;
using System.Security.Principal;

namespace Caldezo.Security
{
	/// <summary>
	/// Serializable so an identity can cross remoting or serialization boundaries together with its
	/// principal handle. The constructor stores every value as given without checks, and nothing
	/// can change them afterwards.
	/// </summary>
	[Serializable]
	public class CaldezoIdentity : IIdentity
	{
		private ObjectHandle m_PrincipalHandle;
		private string m_PrincipalName;
		private string m_PrincipalDisplayName;
		private string m_PrincipalDescription;
		private string m_AuthenticationType;
		private bool   m_IsAuthenticated;

		public CaldezoIdentity(ObjectHandle principalHandle, string principalName, string principalDisplayName, string principalDescription, string authenticationType, bool isAuthenticated)
		{
			m_PrincipalHandle = principalHandle;
			m_PrincipalName = principalName;
			m_PrincipalDisplayName = principalDisplayName;
			m_PrincipalDescription = principalDescription;
			m_AuthenticationType = authenticationType;
			// Authentication state is taken from the caller, not derived from the other values. A
			// null or empty authentication type does not clear it.
			m_IsAuthenticated = isAuthenticated;
		}

		/// <summary>
		/// Returns a boolean indicating whether the user is authenticated.
		/// </summary>
		// IIdentity overrides
		public bool IsAuthenticated
		{
			get { return m_IsAuthenticated; }
		}

		/// <summary>
		/// Returns the name of the user 
		/// </summary>
		public string Name
		{
			get { return m_PrincipalName; }
		}

		/// <summary>
		/// Returns a string value indicating the type of authenication used for the user's identity.
		/// </summary>
		public string AuthenticationType
		{
			get { return m_AuthenticationType; }
		}

		/// <summary>
		/// Returns the object handle of the user's logon account
		/// </summary>
		public ObjectHandle PrincipalHandle
		{
			get { return m_PrincipalHandle; }
		}

		/// <summary>
		/// Returns the display name of the user. This is intended for user interfaces
		/// such as messages welcoming the user.
		/// </summary>
		public string DisplayName
		{
			get { return m_PrincipalDisplayName; }
		}

		/// <summary>
		/// Returns the description of the user.
		/// </summary>
		public string Description
		{
			get { return m_PrincipalDescription; }
		}
	}
}
