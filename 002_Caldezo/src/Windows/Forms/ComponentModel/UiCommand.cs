/*
 * Holds one command's enabled, checked and visible state and copies every change to each attached
 * control before raising the matching event. The constructor reads the command and message names
 * through the context. When an attached control raises InvokeCommand, the command attaches its
 * descriptor and message again, passes the message connector to Activate subscribers, and returns
 * their cancel decision to the control.
 */
using System;
using System.ComponentModel;
using Caldezo.Collections;
using Caldezo.Windows.Forms.Reflection;
using Caldezo.Windows.Forms;
using Caldezo.Integrator;
using Caldezo.Reflection;

namespace Caldezo.Windows.Forms.ComponentModel {
	internal class UiCommand : IUiCommand, IUiContainerInternal {
		/// <summary>
		/// A new command starts disabled, unchecked and visible. The connector's component has to
		/// be a UiCommandDescriptor whose MessageId resolves. The message connector is disposed
		/// once its name has been read.
		/// </summary>
		public UiCommand(DomainContext context, IComposite connector) {
			UiCommandDescriptor connDescriptor = ((IConnector)connector).Component as UiCommandDescriptor;
			m_Context = context;
			m_Handle = connector.PlasmaHandle;
			m_Enabled = false;
			m_Checked = false;
			m_Visible = true;
			m_CommandName = connDescriptor.Name;
			using (IConnector msgConnector = m_Context.AttachConnector(connDescriptor.MessageId)) {
				m_MessageName = (msgConnector.Component as MessageDescriptor).Name;
			}
		}

		public string CommandName { get { return m_CommandName; } }
		public string MessageName { get { return m_MessageName; } }

		/// <summary>
		/// An unchanged value does nothing and raises no event. Otherwise the attached controls are
		/// updated before EnabledChanged fires, so handlers see them already in step.
		/// </summary>
		public bool Enabled {
			get {
				return m_Enabled;
			}
			set {
				if (m_Enabled != value) {
					m_Enabled = value;
					if (m_Controls != null) {
						foreach(IUiControl itm in m_Controls) {
							itm.Enabled = m_Enabled;
						}
					}
					this.OnEnabledChanged(EventArgs.Empty);
				}
			}
		}

		public virtual void OnEnabledChanged(EventArgs e) {
			if (EnabledChanged != null){
				EnabledChanged(this, e);
			}
		}
		public virtual void OnVisibleChanged(EventArgs e) {
			if (VisibleChanged != null) {
				VisibleChanged(this, e);
			}
		}
		public virtual void OnCheckedChanged(EventArgs e) {
			if (CheckedChanged != null) {
				CheckedChanged(this, e);
			}
		}

		public event EventHandler				 EnabledChanged;
		public event EventHandler				 VisibleChanged;
		public event EventHandler				 CheckedChanged;
		public event ConnectorEventHandler Activate;
		/// <summary>
		/// Passes the control's cancel flag through ActivateCommand and stores the result back for
		/// the control to read.
		/// </summary>
		private void Item_InvokeCommand(object sender, CancelEventArgs ce) {
			ce.Cancel = this.ActivateCommand(ce.Cancel);
		}
		/// <summary>
		/// With no subscribers, cancel is returned unchanged. Both connectors are disposed as soon
		/// as Activate returns, so handlers get a message connector that is only open during the
		/// call.
		/// </summary>
		public bool ActivateCommand(bool cancel) {
			if (this.Activate != null) {
				using (IConnector connector = m_Context.AttachConnector(m_Handle)) {
					UiCommandDescriptor command = (UiCommandDescriptor)connector.Component;
					using (IConnector msgConnector = m_Context.AttachConnector(command.MessageId)) {
						ConnectorEventArgs args = new ConnectorEventArgs(cancel, msgConnector);
						this.Activate(this, args);
						return args.Cancel;
					}
				}
			}
			return cancel;
		}
		
		private DomainContext m_Context;
		private ObjectHandle m_Handle;
		private string				m_CommandName;
		private string				m_MessageName;			
		private bool				m_Visible;
		private bool				m_Checked;
		private bool				m_Enabled;
		protected int				m_MergeOrder;

		/// <summary>
		/// Stays null until Controls is first read. The state setters skip their loops while it is
		/// null.
		/// </summary>
		private UiControlsCollection	m_Controls = null;
		public IUiControlsCollection Controls {
			get {
				if (m_Controls == null) {
					m_Controls = new UiControlsCollection(this);
				}
				return m_Controls;
			}
		}
		/// <summary>
		/// Copies the current state onto the control and subscribes to its InvokeCommand before
		/// handing it the descriptor, so the control starts out matching the command.
		/// </summary>
		void IUiContainerInternal.AttachControl(IUiControl ctl ) {
			ctl.CommandId		= m_Handle;
			ctl.Enabled		= m_Enabled;
			ctl.Checked		= m_Checked;
			ctl.Visible			= m_Visible;
			ctl.InvokeCommand += new CancelEventHandler( this.Item_InvokeCommand );
			using (IConnector connector=m_Context.AttachConnector(m_Handle)) {
				UiCommandDescriptor command = (UiCommandDescriptor)(connector.Component);
				ctl.AttachCommand(command);
			}
		}
		/// <summary>
		/// Unsubscribing with a new delegate works because delegates compare equal by target and
		/// method.
		/// </summary>
		void IUiContainerInternal.DetachControl(IUiControl ctl) {
			ctl.InvokeCommand -= new CancelEventHandler( this.Item_InvokeCommand );
		}
		public void AttachCommand(UiCommandDescriptor command) {
		}

		
		/// <summary>
		/// A new handle is used by later ActivateCommand and AttachControl calls. Controls already
		/// attached keep the CommandId they were given.
		/// </summary>
		public ObjectHandle CommandId {
			get {
				return m_Handle;
			}
			set {
				m_Handle=value;
			}
		}
		/// <summary>
		/// Follows the same pattern as Enabled: a change only, then the controls, then the event.
		/// </summary>
		public bool Checked {
			get {
				return m_Checked;
			}
			set {
				if (m_Checked!=value) {
					m_Checked=value;
					if (m_Controls != null) {
						foreach(IUiControl itm in m_Controls) {
							itm.Checked=m_Checked;
						}
					}
					this.OnCheckedChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Follows the same pattern as Enabled for visibility.
		/// </summary>
		public bool Visible {
			get {
				return m_Visible;
			}
			set {
				if (m_Visible!=value) {
					m_Visible=value;
					if (m_Controls != null) {
						foreach(IUiControl itm in m_Controls) {
							itm.Visible=m_Visible;
						}
					}
					this.OnVisibleChanged(EventArgs.Empty);
				}
			}
		}

		public event CancelEventHandler	InvokeCommand;
		public bool Release(bool cancel) {
			return cancel;
		}
		public event CancelEventHandler Releasing;
		public event EventHandler				Disposing;
		public void Dispose() {
		}

		public int MergeOrder {
			get {
				return m_MergeOrder;
			}
			set {
				m_MergeOrder = value;
			}
		}
	}
}
