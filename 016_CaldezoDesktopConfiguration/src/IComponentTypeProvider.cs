using System;

namespace Caldezo.Desktop.Configuration
{
	/// <summary>
	/// An abstraction of the provider of a mapping between Object and its name.
	/// </summary>
	public interface IComponentTypeProvider
	{
		/// <summary>
		/// Gets the ComponentType name for the specified Type.
		/// </summary>
		string GetComponentTypeName(Type componentType);
	};
}
