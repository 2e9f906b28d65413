/*
 * Holds Elex rule text in a multiline box and compiles it into a new database window. Compile
 * first asks for a new database through CreateDocument and does nothing when that dialog is
 * cancelled. Otherwise it parses the text, then builds the question and result rows from the nodes
 * the parse created.
 */
using System.Drawing;
using System.Windows.Forms;
using Caldezo.Data;
using Caldezo.Elex.Specialized;

namespace Caldezo.Expert
{
	public class SourceEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtSourceText;

		private System.ComponentModel.Container components = null;
	
		public SourceEditor()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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

		public void Compile()
		{
			ElexDatabase db = ElexAppUiService.CreateDocument();
			if (db != null) 
			{
				db.Compile(this.SourceText);
				db.RefreshQuestions();
			}
		}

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
