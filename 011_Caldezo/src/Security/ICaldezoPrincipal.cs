/*
 * Extends IPrincipal with handle-based workgroup checks and with privilege checks by handle or by
 * name.
 */
using System.Security.Principal;
using Caldezo;

namespace Caldezo.Security
{
	public interface ICaldezoPrincipal : IPrincipal
	{
		bool IsInRole(ObjectHandle workgroup);
		bool HasPrivilege(ObjectHandle privilege);
		bool HasPrivilege(string privilege);
	}
}
