/*
 * Principal that answers role and privilege questions by linear search over two arrays of
 * handle/string entries captured at construction. Workgroups act as roles. A check matches either
 * an entry's string Value, using ordinal case-sensitive ==, or its Handle. A null array simply
 * means no match.
 */
using System;
using System.Security.Principal;
using Caldezo.Specialized;

namespace Caldezo.Security
{
	[Serializable]
	public class CaldezoPrincipal : ICaldezoPrincipal
	{
		private CaldezoIdentity m_Identity;
		private StringAttributeEntry[] m_Workgroups;
		private StringAttributeEntry[] m_Privileges;

		/// <summary>
		/// The arrays are stored as passed, and the Workgroups and Privileges properties return
		/// them unchanged, so a caller that keeps a reference can change what the checks see.
		/// </summary>
		public CaldezoPrincipal(CaldezoIdentity identity, StringAttributeEntry[] workgroups, StringAttributeEntry[] privileges)
		{
			m_Identity   = identity;
			m_Workgroups = workgroups;
			m_Privileges = privileges;
		}

		public IIdentity Identity
		{
			get { return m_Identity; }
		}

		public bool IsInRole(string role)
		{
			if (m_Workgroups != null)
			{
				foreach(StringAttributeEntry e in m_Workgroups)
				{
					// A null role matches an entry whose Value is null, since == treats two null
					// strings as equal.
					if (e.Value == role)
						return true;
				}
			}

			return false;
		}

		public bool IsInRole(ObjectHandle workgroup)
		{
			if (m_Workgroups != null)
			{
				foreach(StringAttributeEntry e in m_Workgroups)
				{
					// Compares handle values with ObjectHandle's ==, so only the integer matters.
					if (e.Handle == workgroup)
						return true;
				}
			}

			return false;
		}

		public bool HasPrivilege(ObjectHandle privilege)
		{
			if (m_Privileges != null)
			{
				foreach(StringAttributeEntry e in m_Privileges)
				{
					if (e.Handle == privilege)
						return true;
				}
			}

			return false;
		}

		public bool HasPrivilege(string privilege)
		{
			if (m_Privileges != null)
			{
				foreach(StringAttributeEntry e in m_Privileges)
				{
					if (e.Value == privilege)
						return true;
				}
			}

			return false;
		}

		public StringAttributeEntry[] Workgroups
		{
			get { return m_Workgroups; }
		}

		public StringAttributeEntry[] Privileges
		{
			get { return m_Privileges; }
		}
	}
}
