/*
 * Shows a knowledge base as a calculation form, in which each node becomes either an input row in
 * a scrolling question panel or a result row in a list. Initialize must run first, because it
 * creates the KnowledgeBase bound to the domain's workspace. PreInit then clears the form and
 * refreshes the cache, and RefreshQuestions builds the rows. Question rows are numbered from 1 and
 * looked up by that number in two hashtables, one holding the node and one holding its value box.
 * Calculate pushes the typed inputs in, runs the knowledge base and reads the values back. Closing
 * the form disposes the knowledge base.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Caldezo.Data;
using Caldezo.Runtime;

using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Windows.Forms;
using Caldezo;
using Caldezo.Specialized;



namespace Caldezo.Expert
{
	/// <summary>
	/// Summary description for ElexDatabase.
	/// </summary>
	public class ElexDatabase : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pnlSetValue;
		private System.Windows.Forms.ComboBox cmbQuestions;
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Button btnSetValue;
		private System.Windows.Forms.ListView lvResult;
		private System.Windows.Forms.ColumnHeader chDefinition;
		private System.Windows.Forms.ColumnHeader chValue;
		private System.Windows.Forms.Panel pnlQuestions;
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Button btnCalculate;
		/// <summary>
		/// Null until Initialize runs, and again after the form closes.
		/// </summary>
		private KnowledgeBase m_knowledgeBase;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Count of question rows, which is also the highest key in use; the loops read keys 1 to
		/// QuestionNum.
		/// </summary>
		private int QuestionNum = 0;
		/// <summary>
		/// Row number to the node that row asks about.
		/// </summary>
		private Hashtable QuestionRef = new Hashtable();
		/// <summary>
		/// Row number to that row's value TextBox; rebuilt rows overwrite entries by key.
		/// </summary>
		private Hashtable TextBoxesRef = new Hashtable();

		public ElexDatabase()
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
			this.pnlSetValue = new System.Windows.Forms.Panel();
			this.btnSetValue = new System.Windows.Forms.Button();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.cmbQuestions = new System.Windows.Forms.ComboBox();
			this.lvResult = new System.Windows.Forms.ListView();
			this.chDefinition = new System.Windows.Forms.ColumnHeader();
			this.chValue = new System.Windows.Forms.ColumnHeader();
			this.pnlQuestions = new System.Windows.Forms.Panel();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.btnCalculate = new System.Windows.Forms.Button();
			this.pnlSetValue.SuspendLayout();
			this.pnlMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlSetValue
			// 
			this.pnlSetValue.Controls.Add(this.btnSetValue);
			this.pnlSetValue.Controls.Add(this.txtValue);
			this.pnlSetValue.Controls.Add(this.cmbQuestions);
			this.pnlSetValue.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlSetValue.Location = new System.Drawing.Point(0, 0);
			this.pnlSetValue.Name = "pnlSetValue";
			this.pnlSetValue.Size = new System.Drawing.Size(768, 40);
			this.pnlSetValue.TabIndex = 1;
			this.pnlSetValue.Visible = false;
			// 
			// btnSetValue
			// 
			this.btnSetValue.Location = new System.Drawing.Point(712, 8);
			this.btnSetValue.Name = "btnSetValue";
			this.btnSetValue.Size = new System.Drawing.Size(48, 23);
			this.btnSetValue.TabIndex = 5;
			this.btnSetValue.Text = "Set";
			this.btnSetValue.Visible = false;
			this.btnSetValue.Click += new System.EventHandler(this.btnSetValue_Click);
			// 
			// txtValue
			// 
			this.txtValue.Location = new System.Drawing.Point(600, 8);
			this.txtValue.Name = "txtValue";
			this.txtValue.TabIndex = 4;
			this.txtValue.Text = "";
			this.txtValue.Visible = false;
			// 
			// cmbQuestions
			// 
			this.cmbQuestions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbQuestions.Location = new System.Drawing.Point(464, 8);
			this.cmbQuestions.Name = "cmbQuestions";
			this.cmbQuestions.Size = new System.Drawing.Size(121, 21);
			this.cmbQuestions.TabIndex = 3;
			this.cmbQuestions.Visible = false;
			this.cmbQuestions.SelectedIndexChanged += new System.EventHandler(this.cmbQuestions_SelectedIndexChanged);
			// 
			// lvResult
			// 
			this.lvResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.chDefinition,
																						this.chValue});
			this.lvResult.Dock = System.Windows.Forms.DockStyle.Right;
			this.lvResult.GridLines = true;
			this.lvResult.Location = new System.Drawing.Point(352, 0);
			this.lvResult.Name = "lvResult";
			this.lvResult.Size = new System.Drawing.Size(416, 437);
			this.lvResult.TabIndex = 3;
			this.lvResult.View = System.Windows.Forms.View.Details;
			// 
			// chDefinition
			// 
			this.chDefinition.Text = "Definition";
			this.chDefinition.Width = 209;
			// 
			// chValue
			// 
			this.chValue.Text = "Value";
			this.chValue.Width = 201;
			// 
			// pnlQuestions
			// 
			this.pnlQuestions.AutoScroll = true;
			this.pnlQuestions.BackColor = System.Drawing.Color.Linen;
			this.pnlQuestions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlQuestions.Location = new System.Drawing.Point(0, 0);
			this.pnlQuestions.Name = "pnlQuestions";
			this.pnlQuestions.Size = new System.Drawing.Size(349, 437);
			this.pnlQuestions.TabIndex = 5;
			// 
			// pnlMain
			// 
			this.pnlMain.Controls.Add(this.pnlQuestions);
			this.pnlMain.Controls.Add(this.btnCalculate);
			this.pnlMain.Controls.Add(this.splitter1);
			this.pnlMain.Controls.Add(this.lvResult);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 40);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(768, 437);
			this.pnlMain.TabIndex = 7;
			// 
			// btnCalculate
			// 
			this.btnCalculate.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.btnCalculate.Name = "btnCalculate";
			this.btnCalculate.Text = "Calculate";
			this.btnCalculate.Click += new System.EventHandler(this.btnCalculate_Click);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(349, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 437);
			this.splitter1.TabIndex = 6;
			this.splitter1.TabStop = false;
			// 
			// ElexDatabase
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(768, 477);
			this.Controls.Add(this.pnlMain);
			this.Controls.Add(this.pnlSetValue);
			this.Name = "ElexDatabase";
			this.Text = "ElexDatabase";
			this.Closed += new System.EventHandler(this.ElexDatabase_Closed);
			this.pnlSetValue.ResumeLayout(false);
			this.pnlMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion



		public void Initialize(DomainContext c)
		{
			m_knowledgeBase = new KnowledgeBase();
			((IComponent)m_knowledgeBase).SetConnector(Caldezo.SerializeDirection.Output, new SurrogateComposite(c.Workspace));
		}

		private void ElexDatabase_Closed(object sender, System.EventArgs e)
		{
			// The null check lets the handler run even if Initialize never did.
			if (m_knowledgeBase != null)
			{
				m_knowledgeBase.Dispose();
				m_knowledgeBase = null;
			}
		}

		public void PreInit()
		{
			lvResult.Items.Clear();
			// The controls are copied out and the collection cleared before disposing, so the
			// collection is not changed while it is being walked.
			Control[] questions = new Control[pnlQuestions.Controls.Count];
			pnlQuestions.Controls.CopyTo(questions, 0);
			pnlQuestions.Controls.Clear();
			foreach (Control question in questions) question.Dispose();

			QuestionNum = 0;
			QuestionRef.Clear();

			m_knowledgeBase.RefreshCache();
		}
		public void Compile(string text)
		{
			PreInit();
			m_knowledgeBase.Compile(text);
		}

		public void RefreshQuestions()
		{
			cmbQuestions.Items.Clear();
			// The CustomProperties value sorts each node: "layer" is skipped, "out" becomes a
			// result row, and anything else becomes a question. The combo gets every node that is
			// not a layer, results included.
			for (int i = 0; i < m_knowledgeBase.ElexNodesView.Count; i++)
			{
				ComponentItemView item = m_knowledgeBase.ElexNodesView[i];
				if ("layer".Equals(item["CustomProperties"]))
					continue;

				string description = Convert.ToString(item[KnownNames.Description]);
				this.cmbQuestions.Items.Add(new DropDownStringItem(description, item));
				if ("out".Equals(item["CustomProperties"]))
				{
					CreateResultValue(item, description);
				}
				else
				{
					CreateQuestion(item, description);
				}
			}
		}

		private void CreateResultValue(ComponentItemView node, string description)
		{
			ListViewItem lvi = lvResult.Items.Add(description);
			string value = this.m_knowledgeBase.GetNodeValue(node).ToString();
			lvi.SubItems.Add(value);
		}

		/// <summary>
		/// Rebuilds only the result list; the question rows are left as they are.
		/// </summary>
		private void RefreshResults()
		{
			lvResult.Items.Clear();
			for (int i = 0; i < m_knowledgeBase.ElexNodesView.Count; i++)
			{
				ComponentItemView node = m_knowledgeBase.ElexNodesView[i];
				VectorView vecPrecedents = node["Precedents"] as VectorView;
				// A null view is allowed by using, and the view is still disposed when continue
				// skips the node.
				using (vecPrecedents)
				{
					if ("layer".Equals(node["CustomProperties"]))
						continue;

					string description = Convert.ToString(node[KnownNames.Description]);
					if ("out".Equals(node["CustomProperties"]))
					{
						CreateResultValue(node, description);
					}
				}
			}
		}

		private void CreateQuestion(ComponentItemView node, string description)
		{
			// Rows start 44 pixels apart, so row 3 has its top at 2 * 44 = 88.
			int rowHeight = 40;
			int verticalSpace = 4;

			pnlQuestions.SuspendLayout();

			int pnlWidth = pnlQuestions.ClientSize.Width;

			QuestionNum++;
			QuestionRef[QuestionNum] = node;

			TextBox tb = new TextBox();
			tb.Parent = pnlQuestions;
			tb.Text = description;
			tb.BorderStyle = BorderStyle.None;
			tb.ReadOnly = true;
			tb.BackColor = pnlQuestions.BackColor;
			tb.ScrollBars = ScrollBars.None;
			tb.Location = new Point(5, (QuestionNum - 1) * (rowHeight + verticalSpace));
			tb.Height = rowHeight;
			tb.TabStop = false;
			tb.Multiline = true;
			tb.WordWrap = true;

			TextBox tbv = new TextBox();
			tbv.BorderStyle = BorderStyle.FixedSingle;
			tbv.Parent = pnlQuestions;
			// The value box sits 10 pixels from the right edge, and the description fills the
			// width left over. With a 349-pixel width and a 100-pixel box, the box lands at x =
			// 239 and the description is 229 wide.
			tbv.Location = new Point(pnlWidth - tbv.Width - 10, (QuestionNum - 1) * (rowHeight + verticalSpace));

			tb.Width = pnlWidth - tbv.Width - 20;
			// These anchors keep the value boxes at the right and let the descriptions stretch
			// when the panel resizes.
			tb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbv.Anchor = AnchorStyles.Top | AnchorStyles.Right;

			VectorView vecPrecedents = node["Precedents"] as VectorView;
			using (vecPrecedents)
			{
				if (vecPrecedents.Count != 0)
				{
					// A node with precedents gets its value from the calculation, so its box is
					// read-only input.
					tbv.Enabled = false;
				}

				tbv.Text = "";
				TextBoxesRef[QuestionNum] = tbv;
			}
			pnlQuestions.ResumeLayout();
		}

		private void btnSetValue_Click(object sender, System.EventArgs e)
		{
			// Non-integer text throws FormatException, and there is no handler for it here.
			int value = int.Parse(txtValue.Text);
			ComponentItemView node = (cmbQuestions.SelectedItem as DropDownStringItem).Value as ComponentItemView;
			m_knowledgeBase.SetNodeValue(node, value);
		}

		private void SetQuestionValues()
		{
			// Blank boxes are skipped, so those nodes keep their current values. After one
			// calculation every box holds a value, so later runs write all of them, except the
			// disabled boxes of nodes with precedents, whose values the calculation makes.
			for (int i = 1; i <= QuestionNum; i++)
			{
				ComponentItemView node = (ComponentItemView) QuestionRef[i];
				if (!((TextBox)TextBoxesRef[i]).Enabled || ((TextBox)TextBoxesRef[i]).Text.Trim() == "")
					continue;

				// Non-numeric text throws here, and nodes from earlier rows have already been set
				// by then.
				int value = int.Parse(((TextBox)TextBoxesRef[i]).Text);
				m_knowledgeBase.SetNodeValue(node, value);
			}
		}

		private void GetQuestionValues()
		{
			// Every box is written back, the disabled ones included, so computed values show up
			// after a run.
			for (int i = 1; i <= QuestionNum; i++)
			{
				ComponentItemView node = (ComponentItemView) QuestionRef[i];
				((TextBox)TextBoxesRef[i]).Text = m_knowledgeBase.GetNodeValue(node).ToString();
			}
		}

		private void btnCalculate_Click(object sender, System.EventArgs e)
		{
			Calculate();
		}

		/// <summary>
		/// The order matters: inputs are stored before calculating, and both the results and the
		/// question boxes are read only after it.
		/// </summary>
		public void Calculate()
		{
			SetQuestionValues();
			m_knowledgeBase.Calculate();
			RefreshResults();
			GetQuestionValues();
		}

		private void cmbQuestions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Selecting a node shows its current value, ready to be edited and set.
			ComponentItemView node = (cmbQuestions.SelectedItem as DropDownStringItem).Value as ComponentItemView;
			this.txtValue.Text = m_knowledgeBase.GetNodeValue(node).ToString();
		}

	}
}
