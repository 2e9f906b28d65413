using Caldezo.Integrator;
using Caldezo.Specialized;

namespace Caldezo.Windows.Forms.Specialized
{
	/// <summary>
	/// Resolves the attribute handles of the UI descriptors by name from the Attributes table.
	/// </summary>
	public sealed class Concepts
	{
		private Concepts()
		{
		}

		public static ObjectHandle OrdinalAttribute(DomainContext context)
		{
			return Management.Utilites.ResolveHandle(context, "Attributes", "Name", KnownNames.Ordinal);
		}

		public static ObjectHandle MessageIdAttribute(DomainContext context)
		{
			return Management.Utilites.ResolveHandle(context, "Attributes", "Name", KnownNames.MessageId);
		}

		public static ObjectHandle HotKeyAttribute(DomainContext context)
		{
			return Management.Utilites.ResolveHandle(context, "Attributes", "Name", "HotKey");
		}
	}
}
