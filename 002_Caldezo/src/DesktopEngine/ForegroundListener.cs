/*
 * Hosts a desktop application without a tray icon, tying shutdown to the primary window. The
 * constructor creates the application from a supplied type. Windows made through
 * CreatePrimaryWindow forward their release requests to the application, and when the application
 * loses its primary window it is told to exit. Both reactions are gated by the m_ApplicationReady
 * counter, which SuspendReady raises, ResumeReady lowers and ResetReady clears, and they act only
 * while it is zero or below.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using Caldezo;
using Caldezo.Integrator;
using Caldezo.Windows.Forms;

namespace Caldezo.DesktopEngine
{
	public class ForegroundListener : System.ComponentModel.Component, IAppListener
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal Application Application;
		int m_ApplicationReady;
		bool m_ApplicationEnabled;
		System.Type m_ApplicationType;
		System.Type m_MasterContextType;
		System.Type m_PrimaryWindowType;

		public ForegroundListener(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public ForegroundListener(System.Type applicationType, System.Type masterContextType, System.Type primaryWindowType)
		{
			m_ApplicationType = applicationType;
			m_MasterContextType = masterContextType;
			m_PrimaryWindowType = primaryWindowType;

			InitializeComponent();
			InitApplication();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion

		void InitApplication()
		{
			if (Application == null)
			{
				// Creation runs with the counter raised so the PrimaryWindowChanged and Releasing
				// handlers ignore events raised during Initialize; ResetReady then zeroes it,
				// discarding any unmatched suspends.
				SuspendReady();
				m_ApplicationEnabled = false;

				Application = (Application)System.Activator.CreateInstance(m_ApplicationType, new object[] { this });
				Caldezo.Windows.Forms.Application.Instance = Application;
				Application.Disposing += new EventHandler(Application_Disposing);
				Application.EnabledChanged += new EventHandler(Application_EnabledChanged);
				Application.PrimaryWindowChanged += new EventHandler(Application_PrimaryWindowChanged);
				Application.Initialize();

				ResetReady();
			}
		}

		internal bool ShowApplication()
		{
			InitApplication();

			return Application.Show();
		}

		void Application_EnabledChanged(object sender, EventArgs e)
		{
			m_ApplicationEnabled = Application.Enabled;
		}

		void Application_Disposing(object sender, EventArgs e)
		{
			// The counter is raised and never lowered here, so after disposal a late window
			// release or primary-window change no longer reaches the discarded application.
			SuspendReady();

			if (Application != null)
			{
				Application.PrimaryWindowChanged -= new System.EventHandler(Application_PrimaryWindowChanged);
				Application.EnabledChanged -= new EventHandler(Application_EnabledChanged);
				Application.Disposing -= new EventHandler(Application_Disposing);
				Application = null;
			}
		}

		internal void ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			if (Application != null)
				Application.ProcessException(e.Exception, "ThreadException");
		}

		public DomainContext CreateMasterContext(string domainName, bool creating)
		{
			return (DomainContext)System.Activator.CreateInstance(m_MasterContextType, new object[] { Application });
		}

		public Form CreatePrimaryWindow()
		{
			// Hooking Releasing lets closing the window consult Application.Release, and the
			// Disposing hook removes both subscriptions so the listener stops referencing the
			// window. The window type must also implement IReleasable, since the Disposing handler
			// casts to it.
			PrimaryWindowForm window = (PrimaryWindowForm)System.Activator.CreateInstance(m_PrimaryWindowType);
			((IDisposable)window).Disposing += new EventHandler(PrimaryWindow_Disposing);
			window.Releasing += new CancelEventHandler(PrimaryWindow_Releasing);

			return window;
		}

		public void SuspendReady()
		{
			m_ApplicationReady++;
		}

		public void ResumeReady()
		{
			m_ApplicationReady--;
		}

		public void ResetReady()
		{
			m_ApplicationReady = 0;
		}

		private void PrimaryWindow_Disposing(object sender, System.EventArgs e)
		{
			((IReleasable)sender).Releasing -= new CancelEventHandler(PrimaryWindow_Releasing);
			((IDisposable)sender).Disposing -= new EventHandler(PrimaryWindow_Disposing);
		}

		private void PrimaryWindow_Releasing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Application.Release receives the current cancel flag and its result becomes the new
			// one, so an earlier veto is passed along for it to keep or override.
			if (m_ApplicationReady < 1)
				e.Cancel = Application.Release(e.Cancel);
		}

		private void Application_PrimaryWindowChanged(object sender, System.EventArgs e)
		{
			// Losing the primary window while no suspend is active ends the application; during
			// creation or disposal the change is ignored.
			if (Application.PrimaryWindow == null && m_ApplicationReady < 1)
				Application.Exit();
		}
	}
}
