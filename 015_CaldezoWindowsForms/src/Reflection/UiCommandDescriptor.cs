using Caldezo.Reflection;
using Caldezo.DesktopEngine.Specialized;
using WinConcepts = Caldezo.Windows.Forms.Specialized.Concepts;

namespace Caldezo.Windows.Forms.Reflection
{
	/// <summary>
	/// A command of the master database: its message, the UI service that handles it, and an
	/// optional hot key (a System.Windows.Forms.Keys text such as "Control, O").
	/// </summary>
	public class UiCommandDescriptor : MemberDescriptor
	{
		public UiCommandDescriptor()
		{
		}

		public ObjectHandle MessageId
		{
			get
			{
				object attributeValue = this.GetAttributeComponent(WinConcepts.MessageIdAttribute(this.DomainContext));
				return (attributeValue is ObjectHandle ? (ObjectHandle)attributeValue : ObjectHandle.Null);
			}
			set
			{
				this.SetAttributeComponent(WinConcepts.MessageIdAttribute(this.DomainContext), value);
			}
		}

		public ObjectHandle UiServiceIdHandle
		{
			get
			{
				object attributeValue = this.GetAttributeComponent(Concepts.UiServiceIdAttribute(this.DomainContext));
				return (attributeValue is ObjectHandle ? (ObjectHandle)attributeValue : ObjectHandle.Null);
			}
			set
			{
				this.SetAttributeComponent(Concepts.UiServiceIdAttribute(this.DomainContext), value);
			}
		}

		public string HotKey
		{
			get
			{
				return this.GetAttributeComponent(WinConcepts.HotKeyAttribute(this.DomainContext)) as string;
			}
			set
			{
				this.SetAttributeComponent(WinConcepts.HotKeyAttribute(this.DomainContext), value);
			}
		}
	}
}
