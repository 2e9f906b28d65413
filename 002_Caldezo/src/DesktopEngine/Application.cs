/*
 * Runs a Windows Forms message loop around an application object that one of two listener kinds
 * builds. The notify-icon flag decides which kind. The application hands primary-window and
 * master-context creation back to that listener. It keeps a single master context factory, built
 * from a config setting and from files in the application directory. When the application closes
 * it asks whether to save unsaved master context changes, and Exit wraps teardown between the
 * listener's SuspendReady and ResumeReady calls.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Reflection;
using Caldezo.Runtime;
using Caldezo.Collections;
using Caldezo.Reflection;
using Caldezo.Integrator;
using Caldezo.Windows.Forms;
using Caldezo.Management;


namespace Caldezo.DesktopEngine {
	public class Application : Caldezo.Windows.Forms.Application {
		/// <summary>
		/// Both branches do the same steps with different listener types. The thread-exception
		/// handler is hooked, and the loop started, only if the listener's Application is still
		/// non-null after Show. Run() with no form keeps the loop going until
		/// System.Windows.Forms.Application.Exit is called, as Exit does.
		/// </summary>
		public static void Run(bool quickNotifyIconEnable, System.Type applicationType, System.Type masterContextType, System.Type primaryWindowType) {
			if (quickNotifyIconEnable) {
				BackgroundListener listener = new BackgroundListener(applicationType, masterContextType, primaryWindowType);
				if (listener.Application != null) {
					listener.Application.Show();
					if (listener.Application != null) {
						System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(listener.ThreadException);
						System.Windows.Forms.Application.Run();
					}
				}	
			} else {
				ForegroundListener listener = new ForegroundListener(applicationType, masterContextType, primaryWindowType);
				if (listener.Application != null) {
					listener.Application.Show();
					if (listener.Application != null) {
						System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(listener.ThreadException);
						System.Windows.Forms.Application.Run();
					}
				}	
			}
		}

		private IAppListener m_AppListener = null;
		public IAppListener AppListener {
			get {
				return m_AppListener;
			}
		}
		/// <summary>
		/// CreatePrimaryWindow and CreateMasterContext both forward to this listener, so it has to
		/// be set before the base class calls those overrides.
		/// </summary>
		public Application(IAppListener appListener) {
			m_AppListener = appListener;
		}
		protected IContextFactory m_MasterContextFactory = null;
		public IContextFactory MasterContextFactory {
			get {
				return m_MasterContextFactory;
			}
		} 
		protected override System.Windows.Forms.Form CreatePrimaryWindow() {
			return m_AppListener.CreatePrimaryWindow();
		}

		public override DomainContext CreateMasterContext(string domainName, bool creating) {
			return m_AppListener.CreateMasterContext(domainName, creating);
		} // CreateMasterContext()

		/// <summary>
		/// The factory is created once and then reused, so SaveMasterDatabase gets the same
		/// instance. Versioning stays true when the setting is missing or not a bool, because the
		/// read exception is swallowed.
		/// </summary>
		protected override IContextFactory CreateContextFactory() {
			if (m_MasterContextFactory == null) {
				bool enableMasterDbVersioning = true;
				AppSettingsReader reader = new AppSettingsReader();
				try {
					enableMasterDbVersioning = (bool)reader.GetValue("Database.Master.Versioning", typeof(bool));
				} catch {
				}
				string location = this.ApplicationDirectory;
				string path = Path.Combine(location,"Caldezo.Database.Master.bin");
				string logFile = Path.Combine(location,"Caldezo.Database.Master.log");
				// The cluster frame size of the master database, as every other factory uses.
				int	clusterFrameSize = 4;

				m_MasterContextFactory = new MasterContextFactory(this, location, path, logFile, clusterFrameSize, enableMasterDbVersioning);
			}
			return m_MasterContextFactory;
		} // CreateContextFactory()

		protected System.Windows.Forms.NotifyIcon m_NotifyIcon;
		public System.Windows.Forms.NotifyIcon NotifyIcon {
			get {return m_NotifyIcon;}
			set {m_NotifyIcon = value;}
		}

		/// <summary>
		/// Reads "&lt;resource&gt;.Message" for the text, and reads "&lt;caption&gt;.Caption" for
		/// the header, or "&lt;resource&gt;.Caption" when caption is null. If any step fails, a
		/// plain OK box shows the exception text, so the result can be OK whatever style was asked
		/// for.
		/// </summary>
		internal static DialogResult MessageBox(Caldezo.Windows.Forms.Application application, string resource, MessageBoxStyle style, MessageBoxIcon icon, string caption) {
			try {
				ResourceManager resources = new ResourceManager("Caldezo.DesktopEngine.Resources", typeof(BackgroundListener).Assembly);
				string message = (string)resources.GetObject(resource+".Message");
				string header = (caption==null? (string)resources.GetObject(resource+".Caption") : (string)resources.GetObject(caption+".Caption"));
				return application.MessageBox(message, header, style, icon);
			} catch (System.Exception ex) {
				return System.Windows.Forms.MessageBox.Show(ex.ToString(),  "Unexpected error", MessageBoxButtons.OK, icon);
			}
		}

		/// <summary>
		/// The header comes from "&lt;caption&gt;.Caption". If the lookup or the application's
		/// handler throws, the original exception is shown in a plain error box instead.
		/// </summary>
		internal static void ProcessException(Caldezo.Integrator.Application application, string caption,  System.Exception ex) {
			try {
				ResourceManager resources = new ResourceManager("Caldezo.DesktopEngine.Resources", typeof(BackgroundListener).Assembly);
				string header = (string)resources.GetObject(caption +".Caption");
				application.ProcessException(ex, header);
			} catch {
				System.Windows.Forms.MessageBox.Show(ex.ToString(),  "Unexpected error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A true result keeps the application open. The save prompt appears only when the base
		/// class has not already cancelled.
		/// </summary>
		public override bool Release(bool cancel) {
			cancel = base.Release(cancel);
			if (!cancel) {
				if (!this.MsgSaveMasterDatabase(MessageBoxStyle.YesNoCancel)) cancel = true; // cancel closing
			}
			return cancel;
		}
		/// <summary>
		/// Returns true when closing may continue: no context, no changes, No, or Yes after saving.
		/// Cancel, or any other result such as OK from the fallback box, returns false.
		/// </summary>
		protected bool MsgSaveMasterDatabase(MessageBoxStyle style) {
			if (this.MasterContext != null && this.MasterContext.HasChanges) {
				DialogResult dialogResult = MessageBox(this, "SaveSystemDatabaseChanges", style, MessageBoxIcon.Question, "SaveSystemDatabaseChanges");

				if (dialogResult == DialogResult.Cancel) {
					return false;
				} else if (dialogResult == DialogResult.Yes) {
					this.SaveMasterDatabase();
				} else if (dialogResult == DialogResult.No) {
					return true;
				} else {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Exports through the cached factory from CreateContextFactory. It returns true even when
		/// there is no master context.
		/// </summary>
		protected bool SaveMasterDatabase() {
			if (this.MasterContext != null) {
				IContextFactory contextFactory = this.CreateContextFactory();
				contextFactory.ExportDatabase(this.MasterContext);
			}
			return true;
		}
		/// <summary>
		/// The environment is read before LogOut and Shutdown and disposed after them. A teardown
		/// failure is reported, and Application.Exit and ResumeReady still run.
		/// </summary>
		public void Exit() {
			m_AppListener.SuspendReady();
			try {
				Runtime.Environment env = m_Environment;
				this.LogOut();
				this.Shutdown();
				if (env != null) env.Dispose();
				this.Dispose();
			}	catch (System.Exception ex) {
				ProcessException(this, "CriticalErrorDuringExiting", ex);
			}
			System.Windows.Forms.Application.Exit();
			m_AppListener.ResumeReady();
		} // Exit()
	} // Application
} // Caldezo.DesktopEngine
