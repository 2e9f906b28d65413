/*
 * A multiline text editor for rule source whose text is read and written through SourceText.
 * Compile turns that text into a new knowledge base window.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Windows.Forms;


namespace Caldezo.Expert
{
	/// <summary>
	/// Summary description for SourceEditor.
	/// </summary>
	public class SourceEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtSourceText;
		private System.ComponentModel.Container components = null;

		public SourceEditor()
		{
			//
			// Required for Win Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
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
			this.txtSourceText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtSourceText
			// 
			this.txtSourceText.AcceptsReturn = true;
			this.txtSourceText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtSourceText.Location = new System.Drawing.Point(0, 0);
			this.txtSourceText.Multiline = true;
			this.txtSourceText.Name = "txtSourceText";
			this.txtSourceText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtSourceText.Size = new System.Drawing.Size(292, 273);
			this.txtSourceText.TabIndex = 1;
			this.txtSourceText.Text = "";
			// 
			// SourceEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.txtSourceText);
			this.Name = "SourceEditor";
			this.Text = "Source Editor";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each call asks the user to create a new database, and Cancel does nothing. Otherwise the
		/// window is reset, the text is compiled into it and its rows are built.
		/// </summary>
		public void Compile()
		{
			ElexDatabase document = ElexAppUiService.CreateDocument();
			if (document != null)
			{
				document.Compile(this.SourceText);
				document.RefreshQuestions();
			}
		}

		/// <summary>
		/// Reads and writes the text box directly, with no separate copy kept.
		/// </summary>
		public string SourceText
		{
			get
			{
				return this.txtSourceText.Text;
			}
			set
			{
				this.txtSourceText.Text = value;
			}
		}
	}
}
