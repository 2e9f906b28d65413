/*
 * Contract for creating an instance in a domain; the instance and its kernel class come back
 * through ref parameters.
 */
namespace Caldezo
{
	public interface IActivator
	{
		void CreateInstance(IConnector domain, ObjectHandle typeId, object[] parameters, ref object instance, ref ObjectHandle kernelClass);
	}
}
