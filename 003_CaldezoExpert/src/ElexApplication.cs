using System;
using Caldezo.Integrator;
using Caldezo.Specialized;
using Caldezo.Windows.Forms;
using System.Windows.Forms;
using System.ComponentModel;
using Caldezo.Windows.Forms.Reflection;

namespace Caldezo.Expert
{
	/// <summary>
	/// Process-wide wrapper over the shared Caldezo application. It is created lazily on first
	/// access to Instance.
	/// </summary>
	public class ElexApplication : GenericComponent
	{
		protected Caldezo.Windows.Forms.Application m_Application;

		private ElexApplication()
		{
			m_Application = Caldezo.Windows.Forms.Application.Instance;
			m_Application.Releasing += new System.ComponentModel.CancelEventHandler(m_Application_Releasing);
		}

		protected static ElexApplication m_Instance;
		public static ElexApplication Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = new ElexApplication();
					m_Instance.Disposing += new EventHandler(m_Instance_Disposing);
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// Clearing the field means the next Instance access builds a new wrapper rather than
		/// handing back the disposed one; the disposed one leaves the shared application's event.
		/// </summary>
		private static void m_Instance_Disposing(object sender, EventArgs e)
		{
			ElexApplication instance = (ElexApplication)sender;
			instance.m_Application.Releasing -= new System.ComponentModel.CancelEventHandler(instance.m_Application_Releasing);
			m_Instance = null;
		}

		public void AddDomain(DomainContext c)
		{
			m_Application.AddDomain(c);
		}

		private void m_Application_Releasing(object sender, CancelEventArgs e)
		{
		}
	}
}
