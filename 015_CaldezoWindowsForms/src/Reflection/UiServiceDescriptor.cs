using System.Reflection;
using Caldezo.Integrator;
using Caldezo.Reflection;
using Caldezo.Windows.Forms.IO;

namespace Caldezo.Windows.Forms.Reflection
{
	/// <summary>
	/// Base of the UI services stored in the master database. A command's message reaches the
	/// service's method named after the message; failing that, the public method of that name on
	/// the primary window's active component.
	/// </summary>
	public class UiServiceDescriptor : MemberDescriptor
	{
		public UiServiceDescriptor()
		{
		}

		/// <summary>
		/// Returns true when a handler for the message was found and called. A DomainContextEventArgs
		/// reaches the handler as its DomainContext, a FileNameEventArgs as its file name.
		/// </summary>
		public virtual bool CommandActivated(IConnector message, object sender, object argument)
		{
			string name = ((MessageDescriptor)message.Component).Name;
			if (argument is DomainContextEventArgs)
				argument = ((DomainContextEventArgs)argument).DomainContext;
			else if (argument is FileNameEventArgs)
				argument = ((FileNameEventArgs)argument).FileName;

			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (MethodInfo method in GetType().GetMethods(flags))
			{
				if (method.Name != name) continue;
				ParameterInfo[] parameters = method.GetParameters();
				if (argument == null && parameters.Length == 0)
				{
					method.Invoke(method.IsStatic ? null : this, null);
					return true;
				}
				if (argument != null && parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(argument))
				{
					method.Invoke(method.IsStatic ? null : this, new object[] { argument });
					return true;
				}
			}

			Application application = Application.Instance;
			IPrimaryWindow window = application == null ? null : application.PrimaryWindow as IPrimaryWindow;
			object component = window == null ? null : window.ActiveComponent;
			if (component != null)
			{
				MethodInfo method = component.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null);
				if (method != null)
				{
					method.Invoke(component, null);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Told when the active window of the primary window changes; null when none is active.
		/// </summary>
		public virtual void ComponentActivated(object component)
		{
		}
	}
}
