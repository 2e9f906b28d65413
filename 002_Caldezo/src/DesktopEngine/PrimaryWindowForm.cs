using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Caldezo;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Windows.Forms;
using Caldezo.Windows.Forms.ComponentModel;
using Caldezo.Windows.Forms.Reflection;

namespace Caldezo.DesktopEngine
{
	/// <summary>
	/// The MDI main window. Its commands are the rows of the master database's UiCommands table:
	/// each becomes a menu item (and a hot key) under the menu of its UI service, and its Activate
	/// goes to that service. The services hear which child window is active.
	/// </summary>
	public class PrimaryWindowForm : DesktopComponent, IPrimaryWindow
	{
		private MainMenu mainMenu;
		private UiCommandsCollection m_Commands = new UiCommandsCollection();
		private Hashtable m_Services = new Hashtable();
		private Hashtable m_ServiceMenus = new Hashtable();
		private ArrayList m_HotKeys = new ArrayList();

		public PrimaryWindowForm()
			: base(DesktopComponentDisposition.Alone)
		{
			this.mainMenu = new MainMenu();
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu;
			this.Text = "Caldezo";
			this.ClientSize = new System.Drawing.Size(800, 560);
			this.MdiChildActivate += new EventHandler(this.PrimaryWindowForm_MdiChildActivate);
			foreach (Control control in this.Controls)
			{
				if (control is MdiClient)
					control.ControlAdded += new ControlEventHandler(this.MdiClient_ControlAdded);
			}
		}

		public event EventHandler Ready;

		protected override void SetConnector(SerializeDirection direction, IConnector connector)
		{
			base.SetConnector(direction, connector);
			BuildCommands();
			PrimaryWindowForm_MdiChildActivate(this, EventArgs.Empty);
			if (Ready != null)
				Ready(this, EventArgs.Empty);
		}

		/// <summary>
		/// Every command starts enabled; the services turn theirs off in ComponentActivated.
		/// </summary>
		private void BuildCommands()
		{
			DomainContext context = this.DomainContext;
			using (TableView commands = Caldezo.Management.Utilites.GetView(context, "UiCommands"))
			{
				if (commands == null)
					return;
				for (int index = 0; index < commands.Count; index++)
				{
					try
					{
						using (IComposite composite = commands[index].GetComposite())
						{
							UiCommandDescriptor descriptor = (UiCommandDescriptor)((IConnector)composite).Component;
							ObjectHandle serviceHandle = descriptor.UiServiceIdHandle;
							UiCommand command = new UiCommand(context, composite);

							UiService service = (UiService)m_Services[serviceHandle];
							if (service == null)
							{
								service = new UiService(context, serviceHandle);
								m_Services[serviceHandle] = service;
							}
							command.Activate += new ConnectorEventHandler(service.CommandActivated);

							command.Controls.Add(new UiMenuItem(descriptor.DisplayName, ServiceMenu(context, serviceHandle)));
							string hotKey = descriptor.HotKey;
							if (hotKey != null && hotKey.Length > 0)
							{
								UiHotKey key = new UiHotKey(context, composite.PlasmaHandle, hotKey);
								command.Controls.Add(key);
								m_HotKeys.Add(key);
							}
							command.Enabled = true;
							m_Commands.Add(command);
						}
					}
					catch (Exception ex)
					{
						Caldezo.Windows.Forms.Application.Instance.ProcessException(ex, "PrimaryWindowForm.BuildCommands");
					}
				}
			}
		}

		/// <summary>
		/// The top menu of a service, titled with the service's display name.
		/// </summary>
		private MenuItem ServiceMenu(DomainContext context, ObjectHandle serviceHandle)
		{
			MenuItem menu = (MenuItem)m_ServiceMenus[serviceHandle];
			if (menu == null)
			{
				using (IConnector connector = context.AttachConnector(serviceHandle))
				{
					UiServiceDescriptor service = (UiServiceDescriptor)connector.Component;
					menu = new MenuItem(service.DisplayName);
				}
				this.mainMenu.MenuItems.Add(menu);
				m_ServiceMenus[serviceHandle] = menu;
			}
			return menu;
		}

		private void PrimaryWindowForm_MdiChildActivate(object sender, EventArgs e)
		{
			ComponentActivated(this.ActiveMdiChild);
		}

		private void ComponentActivated(object component)
		{
			foreach (UiService service in m_Services.Values)
			{
				service.ComponentActivated(component);
			}
		}

		/// <summary>
		/// Mono raises MdiChildActivate only when a child is first shown, and on a close it still
		/// has the closing child active: each child's own Activated and Closed tell the services too.
		/// </summary>
		private void MdiClient_ControlAdded(object sender, ControlEventArgs e)
		{
			Form child = (Form)e.Control;
			child.Activated += new EventHandler(this.PrimaryWindowForm_MdiChildActivate);
			child.Closed += new EventHandler(this.MdiChild_Closed);
		}

		private void MdiChild_Closed(object sender, EventArgs e)
		{
			Form active = this.ActiveMdiChild;
			ComponentActivated(active == sender ? null : active);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			foreach (UiHotKey key in m_HotKeys)
			{
				if (key.Enabled && keyData == (Keys)Enum.Parse(typeof(Keys), key.KeyCode))
				{
					key.FireCommand(new CancelEventArgs(false));
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		#region IPrimaryWindow

		public IUiCommandsCollection Commands
		{
			get { return m_Commands; }
		}

		public IUiCommand[] GetCommands(string messageName)
		{
			ArrayList list = new ArrayList();
			foreach (UiCommand command in m_Commands)
			{
				if (command.MessageName == messageName)
					list.Add(command);
			}
			return (IUiCommand[])list.ToArray(typeof(IUiCommand));
		}

		public IUiCommand GetCommand(string name)
		{
			return m_Commands[name];
		}

		public object ActiveComponent
		{
			get { return this.ActiveMdiChild; }
			set
			{
				Form form = value as Form;
				if (form != null)
					form.Activate();
			}
		}

		#endregion

		/// <summary>
		/// The commands in the order of the UiCommands table, found by index or by command name.
		/// </summary>
		private class UiCommandsCollection : IUiCommandsCollection
		{
			private ArrayList m_List = new ArrayList();

			public void Add(UiCommand command)
			{
				m_List.Add(command);
			}

			public IUiCommand this[int index]
			{
				get { return (IUiCommand)m_List[index]; }
			}

			public IUiCommand this[string name]
			{
				get
				{
					foreach (UiCommand command in m_List)
					{
						if (command.CommandName == name)
							return command;
					}
					return null;
				}
			}

			public int Count
			{
				get { return m_List.Count; }
			}

			public IEnumerator GetEnumerator()
			{
				return m_List.GetEnumerator();
			}
		}

		/// <summary>
		/// A menu item as a control of a command: clicking it invokes the command.
		/// </summary>
		private class UiMenuItem : MenuItem, IUiControl
		{
			private ObjectHandle m_CommandId;

			public UiMenuItem(string text, MenuItem parent)
				: base(text)
			{
				parent.MenuItems.Add(this);
			}

			protected override void OnClick(EventArgs e)
			{
				base.OnClick(e);
				if (InvokeCommand != null)
					InvokeCommand(this, new CancelEventArgs(false));
			}

			public void AttachCommand(UiCommandDescriptor command)
			{
			}

			public ObjectHandle CommandId
			{
				get { return m_CommandId; }
				set { m_CommandId = value; }
			}

			public event CancelEventHandler InvokeCommand;

			public bool Release(bool cancel)
			{
				CancelEventArgs e = new CancelEventArgs(cancel);
				if (Releasing != null)
					Releasing(this, e);
				return e.Cancel;
			}

			public event CancelEventHandler Releasing;

			event EventHandler Caldezo.IDisposable.Disposing
			{
				add { this.Disposed += value; }
				remove { this.Disposed -= value; }
			}
		}
	}
}
