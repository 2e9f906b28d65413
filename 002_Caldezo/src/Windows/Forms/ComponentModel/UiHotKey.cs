/*
 * A key code bound to a command that only passes calls along. FireCommand raises InvokeCommand
 * with the caller's args, and Release lets Releasing handlers decide whether to cancel. Enabled is
 * stored, while Checked and Visible always read false and their setters ignore the value.
 */
using System.ComponentModel;
using Caldezo.Windows.Forms.Reflection;
using Caldezo.Windows.Forms;
using Caldezo.Integrator;
using Caldezo.Reflection;

namespace Caldezo.Windows.Forms.ComponentModel {
	public class UiHotKey : DisposableObject, IUiControl {

		public UiHotKey(DomainContext context, ObjectHandle handle, string keyCode) {
			m_Context = context;
			m_Handle = handle;
			m_Enabled = true;
			m_KeyCode = keyCode;
		}
		
		public string KeyCode {
			get {
				return m_KeyCode;
			}
		}
		
		/// <summary>
		/// The caller reads ce.Cancel afterwards. When a UiCommand is attached, its Activate
		/// handlers set that value.
		/// </summary>
		public void FireCommand(CancelEventArgs ce) {
			if (this.InvokeCommand != null) {
				this.InvokeCommand(this, ce);
			}
		}

		/// <summary>
		/// Every handler shares one args object starting at cancel, so each sees the previous
		/// handler's value and the last assignment wins.
		/// </summary>
		public bool Release(bool cancel) {
			CancelEventArgs ce = new CancelEventArgs(cancel);
			if (this.Releasing != null) {
				this.Releasing(this, ce);
			}
			return ce.Cancel;
		}
		/// <summary>
		/// Has the EventHandler signature, so it can be subscribed to an event to dispose this hot
		/// key.
		/// </summary>
		public void Dispose(object sender, System.EventArgs e) {
			this.Dispose();
		}

		public event CancelEventHandler	Releasing;

		private DomainContext m_Context;
		private ObjectHandle m_Handle;

		private string				m_KeyCode;
		/// <summary>
		/// Kept apart from m_Handle. UiCommand.AttachControl sets it through CommandId.
		/// </summary>
		protected ObjectHandle	m_CommandId;
		protected bool				m_Enabled;
		protected int				m_MergeOrder;

		public void AttachCommand(UiCommandDescriptor command) {
		}

		public ObjectHandle CommandId {
			get {
				return m_CommandId;
			}
			set {
				m_CommandId=value;
			}
		}
		public bool Enabled {
			get {
				return m_Enabled;
			}
			set {
				m_Enabled=value;
			}
		}
		public bool Checked {
			get {
				return false;
			}
			set {
			}
		}
		public bool Visible {
			get {
				return false;
			}
			set {
			}
		}

		public event CancelEventHandler InvokeCommand;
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
