/*
 * Forwards command and component activation to the UiServiceDescriptor stored under one handle in
 * a context. Each call attaches a connector again and disposes it afterwards. CommandActivated has
 * the ConnectorEventHandler shape, so it can subscribe to UiCommand.Activate.
 */
using System;
using System.ComponentModel;
using Caldezo.Collections;
using Caldezo.Windows.Forms.Reflection;
using Caldezo.Windows.Forms;
using Caldezo.Integrator;
using Caldezo.Reflection;

namespace Caldezo.Windows.Forms.ComponentModel {
	internal class UiService {
		private DomainContext m_Context;
		private ObjectHandle m_Handle;

		public UiService(DomainContext context, ObjectHandle handle) {
			m_Context = context;
			m_Handle = handle;
		}
		
		/// <summary>
		/// ORs the result into Cancel, so it never clears a cancel set by an earlier handler. The
		/// argument is passed as null.
		/// </summary>
		public void CommandActivated(object sender, ConnectorEventArgs e) {
			e.Cancel |= this.ActivateCommand(e.Connector, sender, null);
		}
		/// <summary>
		/// Returns an open connector that the caller must dispose. It throws when the handle
		/// resolves to nothing, or to a component that is not a UiServiceDescriptor, disposing the
		/// connector first in that case. The message names the handle and the actual type.
		/// </summary>
		private IConnector AttachUIServiceConnector() {
			IConnector connUiService = m_Context.AttachConnector(m_Handle);
			if (connUiService == null) {
				throw new System.Exception("There is no any object with handle='"+m_Handle.ToString()+"' in the root of the current domain");
			}
			if (connUiService.Component is UiServiceDescriptor) {
				return connUiService;
			}
			string message;
			if (connUiService.Component == null) {
				message = "Node with handle='"+m_Handle.ToString()+"' doesn't contain any user object (connector.Component==null, but UiServiceDescriptor expected)"; 
			}
			else {
				message = "Node with handle='"+m_Handle.ToString()+"' contains instance of type='"+connUiService.Component.GetType().ToString()+"' instead of UiServiceDescriptor"; 
			}
			connUiService.Dispose();
			throw new System.Exception(message);
		}

		public bool ActivateCommand(IConnector connectorMsg, object sender, object argument) {
			using(IConnector connUiService = this.AttachUIServiceConnector()) {
				UiServiceDescriptor serviceDescriptor = (UiServiceDescriptor)connUiService.Component;
				return serviceDescriptor.CommandActivated(connectorMsg, sender, argument);
			}
		}
		public void ComponentActivated(object component) {
			using(IConnector connUiService = this.AttachUIServiceConnector()) {
				UiServiceDescriptor serviceDescriptor = (UiServiceDescriptor)connUiService.Component;
				serviceDescriptor.ComponentActivated(component);
			}
		}
	}
}
