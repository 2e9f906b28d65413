/*
 * Runs a desktop application from the notification area: the constructor creates the application
 * from a supplied type, and a tray icon with Show, Hide and Exit items drives it from then on. A
 * shared counter, m_ApplicationReady, acts as a busy gate: SuspendReady raises it, ResumeReady
 * lowers it, and the tray and menu handlers act only while it is zero or below and the application
 * reports itself enabled. The application calls back into this listener for its master context and
 * primary window, whose types are fixed at construction. The application's Disposing event hides
 * the icon and drops the reference.
 */
using System;
using System.Drawing;
using System.Runtime;
using System.ComponentModel;
using System.Configuration;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using Caldezo;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Runtime;
using Caldezo.Windows.Forms;


namespace Caldezo.DesktopEngine
{
    public class BackgroundListener : Component, IAppListener
    {
        /// <summary>
        /// Show and Hide start disabled and then follow Application.Enabled through
        /// Application_EnabledChanged, while Exit stays available.
        /// </summary>
        private MenuItem menuExitApplication;
        private MenuItem menuShowApplication;
        private MenuItem menuHideApplication;

        private System.ComponentModel.IContainer components;

        internal Application Application;
        private NotifyIcon QuickNotifyIcon;
        private ContextMenu QuickNotifyMenu;
        /// <summary>
        /// Suspension depth, where zero means idle; each SuspendReady must be matched by a
        /// ResumeReady, or ResetReady clears them all at once.
        /// </summary>
        int m_ApplicationReady = 0;
        bool m_ApplicationEnabled;
        System.Type m_ApplicationType;
        System.Type m_MasterContextType;
        System.Type m_PrimaryWindowType;
        /// <summary>
        /// Button of the latest MouseDown on the icon, recorded because the Click event does not
        /// say which button was used.
        /// </summary>
        private System.Windows.Forms.MouseButtons notifyMouseButton;


        public BackgroundListener(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public BackgroundListener(System.Type applicationType, System.Type masterContextType, System.Type primaryWindowType)
        {
            m_ApplicationType = applicationType;
            m_MasterContextType = masterContextType;
            m_PrimaryWindowType = primaryWindowType;

            InitializeComponent();
            InitApplication();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BackgroundListener));
            AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
            this.QuickNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.QuickNotifyMenu = new System.Windows.Forms.ContextMenu();
            this.menuShowApplication = new System.Windows.Forms.MenuItem();
            this.menuHideApplication = new System.Windows.Forms.MenuItem();
            this.menuExitApplication = new System.Windows.Forms.MenuItem();

            this.QuickNotifyIcon.ContextMenu = this.QuickNotifyMenu;
            this.QuickNotifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("QuickNotifyIcon.Icon")));
            this.QuickNotifyIcon.Text = ((string)(configurationAppSettings.GetValue("QuickNotifyIcon.Text", typeof(string))));
            this.QuickNotifyIcon.Visible = true;
            this.QuickNotifyIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.QuickNotifyIcon_MouseDown);
            this.QuickNotifyIcon.Click += new System.EventHandler(this.QuickNotifyIcon_Click);
            // 
            // QuickNotifyMenu
            // 
            this.QuickNotifyMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuShowApplication,
																							this.menuHideApplication,
																							this.menuExitApplication});
            // 
            // menuShowApplication
            // 
            this.menuShowApplication.Enabled = false;
            this.menuShowApplication.Index = 0;
            this.menuShowApplication.Text = ((string)(resources.GetObject("menuShowApplication.Text")));
            this.menuShowApplication.Click += new System.EventHandler(this.menuShowApplication_Click);
            // 
            // menuHideApplication
            // 
            this.menuHideApplication.Enabled = false;
            this.menuHideApplication.Index = 1;
            this.menuHideApplication.Text = ((string)(resources.GetObject("menuHideApplication.Text")));
            this.menuHideApplication.Click += new System.EventHandler(this.menuHideApplication_Click);
            // 
            // menuExitApplication
            // 
            this.menuExitApplication.Index = 2;
            this.menuExitApplication.Text = ((string)(resources.GetObject("menuExitApplication.Text")));
            this.menuExitApplication.Click += new System.EventHandler(this.menuExitApplication_Click);
        }

        #endregion

        void InitApplication()
        {
            // An application is created only when none exists. The counter is raised during
            // creation so guarded handlers triggered while it initializes do nothing. ResetReady
            // then sets it to zero rather than decrementing it, which discards any unmatched
            // suspends.
            if (Application == null)
            {
                SuspendReady();
                m_ApplicationEnabled = false;

                Application = (Application)System.Activator.CreateInstance(m_ApplicationType, new object[] { this });
                Caldezo.Windows.Forms.Application.Instance = Application;
                Application.Disposing += new EventHandler(Application_Disposing);
                Application.EnabledChanged += new EventHandler(Application_EnabledChanged);
                Application.NotifyIcon = QuickNotifyIcon;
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
            menuShowApplication.Enabled = m_ApplicationEnabled;
            menuHideApplication.Enabled = m_ApplicationEnabled;
        }

        /// <summary>
        /// Unsubscribing with freshly built delegates works because delegates compare equal by
        /// target and method. The counter is raised here and not lowered, so the guarded handlers
        /// stay inert until InitApplication resets it.
        /// </summary>
        void Application_Disposing(object sender, EventArgs e)
        {
            SuspendReady();

            if (Application != null)
            {
                Application.EnabledChanged -= new EventHandler(Application_EnabledChanged);
                Application.Disposing -= new EventHandler(Application_Disposing);
                Application = null;
            }

            QuickNotifyIcon.Visible = false;
        }

        private void menuShowApplication_Click(object sender, System.EventArgs e)
        {
            if (m_ApplicationReady < 1 && m_ApplicationEnabled)
            {
                SuspendReady();
                ShowApplication();
                ResumeReady();
            }
        }

        private void menuExitApplication_Click(object sender, System.EventArgs e)
        {
            // Starting from zero, the counter reaches 2 during the release calls and is 1 while
            // Application.Exit runs, so guarded handlers fired during shutdown do nothing.
            SuspendReady();
            if (Application != null)
            {
                // A disabled application is treated as busy: the user must confirm, with No as the
                // default, and answering No restores the counter and abandons the exit.
                if (!Application.Enabled)
                {
                    ResourceManager resources = new ResourceManager("Caldezo.DesktopEngine.Resources", typeof(BackgroundListener).Assembly);
                    if (MessageBox.Show(
                        ((string)(resources.GetObject("ExitingWhenApplicationBusy.Message"))),
                        ((string)(resources.GetObject("ExitingWhenApplicationBusy.Caption"))),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        ResumeReady();
                        return;
                    }
                }

                SuspendReady();

                // Release requests run in order, the primary window first when it implements
                // IReleasable and then the application. Either can veto by returning true, and a
                // veto skips the remaining request and the Exit call.
                bool cancel = false;
                if (Application.PrimaryWindow is IReleasable) cancel = ((IReleasable)Application.PrimaryWindow).Release(cancel);
                if (!cancel) cancel = Application.Release(cancel);

                ResumeReady();

                if (!cancel) Application.Exit();
            }
            else
            {
                // With no application left, the disposing cleanup is run by hand to hide the tray
                // icon before the Windows Forms message loop is told to exit.
                Application_Disposing(null, null);
                System.Windows.Forms.Application.Exit();
            }
            ResumeReady();
        }

        private void menuHideApplication_Click(object sender, System.EventArgs e)
        {
            if (m_ApplicationReady < 1 && m_ApplicationEnabled)
            {
                SuspendReady();
                Application.Hide();
                ResumeReady();
            }
        }

        private void QuickNotifyIcon_Click(object sender, EventArgs e)
        {
            if (m_ApplicationReady < 1 && m_ApplicationEnabled)
            {
                SuspendReady();
                // Only a left click acts: it shows the application, creating it first when there
                // is none, or else toggles its visibility. Right clicks are left to the context
                // menu.
                if (notifyMouseButton == MouseButtons.Left)
                {
                    if (Application == null)
                        ShowApplication();
                    else
                        Application.Visible ^= true;
                }
                ResumeReady();
            }
        }

        private void QuickNotifyIcon_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            notifyMouseButton = e.Button;
        }

        internal void ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            if (Application != null)
                Application.ProcessException(e.Exception, "ThreadException");
        }

        /// <summary>
        /// domainName and creating are not used; the context type must take the application as its
        /// only constructor argument, and it receives whatever Application currently holds.
        /// </summary>
        public DomainContext CreateMasterContext(string domainName, bool creating)
        {
            return (DomainContext)System.Activator.CreateInstance(m_MasterContextType, new object[] { Application });
        }

        /// <summary>
        /// The window type needs a public parameterless constructor and must be a
        /// PrimaryWindowForm, or the cast throws.
        /// </summary>
        public Form CreatePrimaryWindow()
        {
            return (PrimaryWindowForm)System.Activator.CreateInstance(m_PrimaryWindowType);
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
    }
}
