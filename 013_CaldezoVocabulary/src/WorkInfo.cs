using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Caldezo.Vocabulary
{
	public class WorkInfo : System.Windows.Forms.Form
	{
		/// <summary>
		/// One shared window used by ShowWindow and HideWindow.
		/// </summary>
		private static WorkInfo m_dlg = null;
		private System.Windows.Forms.Label label1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public WorkInfo()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public WorkInfo(string message)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.label1.Text = message;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(464, 120);
			this.label1.TabIndex = 0;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// WorkInfo
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(480, 133);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WorkInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "WorkInfo";
			this.Load += new System.EventHandler(this.WorkInfo_Load);
			this.Activated += new System.EventHandler(this.WorkInfo_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Forces an immediate repaint, and DoEvents lets the paint messages run before the caller
		/// continues its work on the UI thread.
		/// </summary>
		private void WorkInfo_Load(object sender, System.EventArgs e)
		{
			this.Refresh();
			Application.DoEvents();

			label1.Refresh();
			Application.DoEvents();
		}

		/// <summary>
		/// Repaints again whenever the window is brought back to the front.
		/// </summary>
		private void WorkInfo_Activated(object sender, System.EventArgs e)
		{
			this.Refresh();
			Application.DoEvents();

			label1.Refresh();
			Application.DoEvents();
		}

		public string Message
		{
			set
			{
				label1.Text = value;
			}
			get
			{
				return label1.Text;
			}
		}

		/// <summary>
		/// Creates the window on first use (and again once it is disposed, as with its owner), and
		/// later calls only change its text and owner. The owner keeps it above PrimaryWindow.
		/// </summary>
		public static void ShowWindow(string message, System.Windows.Forms.Form PrimaryWindow)
		{
			if (m_dlg == null || m_dlg.IsDisposed)
			{
				m_dlg = new WorkInfo();
			}

			m_dlg.Message = message;
			m_dlg.Owner = PrimaryWindow;
			m_dlg.Show();
			m_dlg.Activate();
		}

		/// <summary>
		/// Does nothing when no window is shown (before ShowWindow and after each HideWindow).
		/// </summary>
		public static void HideWindow()
		{
			if (m_dlg != null)
				m_dlg.Close();
			m_dlg = null;
		}
	}
}
