/*
 * Shows an Elex rule set as a window of questions and results and evaluates it through kernels
 * held in one layer. Compile calls PreInit to clear the form and get or create the layer. It then
 * parses the rule text, creating a kernel for each named node plus helper kernels, and links them
 * through their precedent and dependent streams. RefreshQuestions turns each node into an input
 * row or a result row, and Calculate writes the inputs, iterates the layer and reads the values
 * back. The node view's RelatedNodeId column ties each node to its kernel.
 */
using System;
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;

using Caldezo;
using Caldezo.Management;
using Caldezo.Runtime;
using Caldezo.Runtime.Extension;
using Caldezo.Integrator;
using IDataReader     = System.Data.IDataReader;
using IDbCommand      = System.Data.IDbCommand;
using KnownNames      = Caldezo.Specialized.KnownNames;

using Caldezo.Data;
using Caldezo.Elex.Specialized;
using Caldezo.Windows.Forms;

namespace Caldezo.Expert
{
	public partial class ElexDatabase : DesktopComponent
	{
		private Panel pnlSetValue;
		private ComboBox cmbQuestions;
		private System.Windows.Forms.TextBox txtValue;
		private Button btnSetValue;
		private ListView lvResult;
		private ColumnHeader chDefinition;
		private ColumnHeader chValue;
		private Panel pnlQuestions;
		private Panel pnlMain;
		private Splitter splitter1;
	/// <summary>
	/// Handle of the layer kernel set by PreInit; every VnGetValue, VnSetValue and VnCalculate call
	/// goes through it, so Compile must run before any of them.
	/// </summary>
	private ObjectHandle layerHandle;
		/// <summary>
		/// Cache from node description to its row in m_vwvElexNodes, so a name used in several
		/// rules maps to one node and one kernel.
		/// </summary>
		private Hashtable m_Strings;
		private TableView m_vwvElexNodes;

		/// <summary>
		/// Count of question rows; rows are numbered from 1, and QuestionRef and TextBoxesRef use
		/// the same number as their key.
		/// </summary>
		private int QuestionNum = 0;
		private Hashtable QuestionRef = new Hashtable();
		private Hashtable TextBoxesRef = new Hashtable();

			/// <summary>
			/// Required designer variable.
			/// </summary>
		private System.ComponentModel.Container components = null;
	
		public ElexDatabase()
		{
			InitializeComponent();
		}
			/// <summary>
			/// Clean up any resources being used.
			/// </summary>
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


		#region Dispose & Building Code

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
				this.pnlMain.Controls.Add(this.splitter1);
				this.pnlMain.Controls.Add(this.lvResult);
				this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
				this.pnlMain.Location = new System.Drawing.Point(0, 40);
				this.pnlMain.Name = "pnlMain";
				this.pnlMain.Size = new System.Drawing.Size(768, 437);
				this.pnlMain.TabIndex = 7;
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

		/// <summary>
		/// The node view is disposed before the domain context is shut down, and the null check
		/// lets this run when the view is not set.
		/// </summary>
		private void ElexDatabase_Closed(object sender, System.EventArgs e)
		{
			if (m_vwvElexNodes != null) 
			{
				m_vwvElexNodes.Dispose();
				m_vwvElexNodes = null;
			}
			this.DomainContext.Shutdown();
		}


		#region Compile
		public void PreInit()
		{
			this.lvResult.Items.Clear();
			// The controls are copied out before Clear so they can still be disposed after the
			// panel lets go of them.
			System.Windows.Forms.Control[] questions = new System.Windows.Forms.Control[this.pnlQuestions.Controls.Count];
			this.pnlQuestions.Controls.CopyTo(questions, 0);
			this.pnlQuestions.Controls.Clear();
			foreach (System.Windows.Forms.Control question in questions) question.Dispose();
			// QuestionRef is emptied and numbering restarts at 1 for the rows RefreshQuestions
			// will add.
			this.QuestionNum = 0;
			this.QuestionRef.Clear();

			InitCache();
			
			ComponentItemView layerItem;

			// CreateLayer reuses a stored RelatedNodeId, so compiling again on the same data keeps
			// the same layer.
			layerItem = GetNode( "LAYER.00" );

			layerHandle = this.CreateLayer(layerItem);
		}


		public void Compile(string text)
		{
			PreInit();
			using( NativeNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as NativeNeuron )
			{
				// Each sentence ends at a '.', and text after the last '.' is ignored. For
				// example, 'out ok <- a, not b.' gives the sentence 'out ok <- a, not b', with '-'
				// at index 8.
				int pos = 0;
				int termPos = text.IndexOf(".",pos);
				int arrowPos;

				while (termPos >=0 )
				{
					string sentence = text.Substring(pos,termPos - pos);

					arrowPos = sentence.IndexOf("-");
					// Sentences without a '-', or with '-' as their first character, are skipped.
					if (arrowPos > 0)
					{
						// The one character before '-' is dropped, so in 'out ok <- a' the '<'
						// goes and firstPart is 'out ok', then 'ok' with outVariable set. The 'out
						// ' prefix is matched case-sensitively and only with its trailing space.
						string firstPart = sentence.Substring(0, arrowPos - 1).Trim();
						bool outVariable = false;

						if (firstPart.Length > 3 && firstPart.Substring(0,4) == "out ")
						{
							firstPart = firstPart.Substring(4).Trim();
							outVariable = true;
						}
						
						// Everything after '-' is the comma-separated precedent list, e.g. ' a,
						// not b' gives 'a' and 'not b' after trimming.
						string secondPart = sentence.Substring(arrowPos + 1);
						string dependentName = firstPart;
						ComponentItemView dependent = GetNode(dependentName);

						// The dependent node's kernel is created once and reused, so several rules
						// for one name all feed the same kernel.
						ObjectHandle dependentObj = CreateKernel( 
							dependent,
							layerContainer,
							Concepts.ElexAMAXPacketType
							);

						// Each rule gets its own new ElexAMINPacketType kernel, linked as a
						// precedent of the dependent kernel.
						ObjectHandle outObj =  CreateKernelDirect(
							layerContainer,
							Concepts.ElexAMINPacketType
							);
					
						LinkNN(outObj, dependentObj);

						using( VectorView Precedents = dependent["Precedents"] as VectorView )
						{
							string[] precedentsStr = secondPart.Split(',');
							string precedentName;
							bool negative;
							ComponentItemView precedent;
							ObjectHandle precedentObj;					

							foreach(string preStr in precedentsStr)
							{
								precedentName = preStr.Trim();
								negative = false;
								if (precedentName.Length > 3 && precedentName.Substring(0,4) == "not ")
								{
									precedentName = precedentName.Substring(4).Trim();
									negative = true;
								}

								precedent = GetNode(precedentName);

								// Precedents stores the precedent node's ObjectHandle column, not
								// its kernel, and skips a handle it already holds, so a repeated
								// name appears once.
								precedentObj = (ObjectHandle)precedent[KnownNames.ObjectHandle];

								if (!Precedents.ContainsObject(precedentObj))
								{
									ComponentItemView newitem = Precedents.AddNew();
									newitem[KnownNames.ObjectHandle] = precedentObj;
								}

								ObjectHandle precedentKernel = CreateKernel( 
									precedent,
									layerContainer,
									Concepts.ElexAMAXPacketType
									);

								ObjectHandle lastObj = outObj;

								// With 'not', a fresh ElexANMAXPacketType kernel sits between the
								// precedent kernel and the rule kernel, giving the chain
								// precedent, negation kernel, rule kernel, dependent.
								if (negative) 
								{
									lastObj =  CreateKernelDirect(
										layerContainer,
										Concepts.ElexANMAXPacketType
										);

									LinkNN(lastObj, outObj);
								}

								LinkNN(precedentKernel, lastObj);
							}
						}
						// Marks the node as a result so RefreshQuestions shows it in the result
						// list instead of as a question.
						if (outVariable)
						{
							dependent["CustomProperties"] = "out";
						}
					}
					pos = termPos + 1;
					termPos = text.IndexOf(".",pos);
				}
			}
		}

		private void LinkNN(ObjectHandle precedent, ObjectHandle dependent)
		{
			using( NativeWarden preWarden = this.DomainContext.AttachConnector(precedent) as NativeWarden )
			using( NativeWarden depWarden = this.DomainContext.AttachConnector(dependent) as NativeWarden )
			{
				// Writing at the current length appends. Each call adds the dependent to the
				// precedent's dependent stream and the precedent to the dependent's precedent
				// stream, and calling it twice for one pair adds both entries twice.
				long dslen = preWarden.Length(Concepts.ElexDependentStreamHandle);
				preWarden.Update(Concepts.ElexDependentStreamHandle, dslen, dependent );

				long pslen = depWarden.Length(Concepts.ElexPrecedentStreamHandle);
				depWarden.Update(Concepts.ElexPrecedentStreamHandle, pslen, precedent );


							
					
			}
		}

		private ObjectHandle CreateKernel(
			ComponentItemView node,
			NativeNeuron layerContainer,
			ObjectHandle packetType
			)
		{
			// Kernel variable
			object kernelObj = node["RelatedNodeId"];
			// Only a node with no kernel yet (null or DBNull) gets one, and its packet type is set
			// then; later calls return the stored handle without changing the type.
			if (kernelObj == null || Convert.IsDBNull(kernelObj)) 
			{
				// Get Workspace ********************

				IWorkspace Workspace = this.DomainContext.Workspace;

				using( NativeSector sct = Workspace.GetSector() as NativeSector )
				{
					ObjectHandle kernelHandle = sct.NextSequence();
					sct.Newobj(kernelHandle, Caldezo.Runtime.Extension.KernelObjectKindId.Kernel);

					using ( NativeWarden lyr = sct.AttachConnector(kernelHandle) as NativeWarden )
					{
						// Each new kernel gets an empty precedent stream and dependent stream,
						// which LinkNN appends to.
						lyr.Newobj(Concepts.ElexPrecedentStreamHandle,Caldezo.Runtime.KernelObjectKindId.Stream);
						lyr.Newobj(Concepts.ElexDependentStreamHandle,Caldezo.Runtime.KernelObjectKindId.Stream);
					}

					// Storing the handle on the node is what makes the next call for this node
					// reuse the kernel.
					node["RelatedNodeId"] = kernelHandle;
					
					layerContainer.VnSetType(kernelHandle,packetType);
					return kernelHandle;
				}
			}
			return (ObjectHandle)kernelObj;
		}

		private ObjectHandle CreateKernelDirect(
			NativeNeuron layerContainer,
			ObjectHandle packetType
			)
		{
			// Get Workspace ********************
			IWorkspace Workspace = this.DomainContext.Workspace;

			// The allocation matches CreateKernel, but there is no node to cache on, so each call
			// makes a new kernel.
			using( NativeSector sct = Workspace.GetSector() as NativeSector )
			{
				ObjectHandle kernelHandle = sct.NextSequence();
				sct.Newobj(kernelHandle, Caldezo.Runtime.Extension.KernelObjectKindId.Kernel);
				using ( NativeWarden lyr = sct.AttachConnector(kernelHandle) as NativeWarden )
				{
					lyr.Newobj(Concepts.ElexPrecedentStreamHandle,Caldezo.Runtime.KernelObjectKindId.Stream);
					lyr.Newobj(Concepts.ElexDependentStreamHandle,Caldezo.Runtime.KernelObjectKindId.Stream);
				}
					
				layerContainer.VnSetType(kernelHandle,packetType);
				return kernelHandle;
			}
		}


		private ObjectHandle CreateLayer(ComponentItemView node)
		{
			// Kernel variable
			object kernelObj = node["RelatedNodeId"];
			if (kernelObj == null || Convert.IsDBNull(kernelObj)) 
			{
				// Get Workspace ********************
				IWorkspace Workspace = this.DomainContext.Workspace;

				using( NativeSector sct = Workspace.GetSector() as NativeSector )
				{
					ObjectHandle layerHandle = sct.NextSequence();
					sct.Newobj(layerHandle, Caldezo.Runtime.Extension.KernelObjectKindId.Layer);

					using ( NativeWarden lyr = sct.AttachConnector(layerHandle) as NativeWarden )
					{
						// The layer gets two active-vector wardens and is then initialised through
						// Invoke before its handle is stored on the node.
						lyr.Newobj(Concepts.ElexFirstActiveVectorHandle,Caldezo.Runtime.KernelObjectKindId.Warden);
						lyr.Newobj(Concepts.ElexSecondActiveVectorHandle,Caldezo.Runtime.KernelObjectKindId.Warden);
						lyr.Invoke(Concepts.ElexInitLayerInvokeReason, 0, System.IntPtr.Zero);
					}

					node["RelatedNodeId"] = layerHandle;
					// The 'layer' marker makes RefreshQuestions and RefreshResults skip this node.
					node["CustomProperties"] = "layer";
					return layerHandle;
				}
			}
			return (ObjectHandle)kernelObj;
		}

		private ComponentItemView GetNode( string description )
		{
			// Lookups are exact and case-sensitive, as Hashtable compares string keys with string
			// equality; an unknown description adds a new node to both the view and the cache.
			if (this.m_Strings.ContainsKey(description) )
			{
				return (ComponentItemView) this.m_Strings[ description  ];
			}

			// Otherwise
			ComponentItemView node = m_vwvElexNodes.AddNew();
			node[KnownNames.Description]	= description;
			this.m_Strings.Add( description, node );
			return node;
		}




		#endregion

		#region Visualization and Calculation

		public void RefreshQuestions()
		{
			// Question and result rows are not cleared here but in PreInit, which Compile runs
			// first.
			this.cmbQuestions.Items.Clear();

			for (int i = 0; i<m_vwvElexNodes.Count; i++) 
			{
				ComponentItemView node = m_vwvElexNodes[i];
				using( VectorView Precedents = node["Precedents"] as VectorView )
				{
					if("layer".Equals( node["CustomProperties"] ))
					{
						continue;
					}

					string description = Convert.ToString( node[KnownNames.Description] );
					
					// Every node except the layer goes into the combo box, results included,
					// paired with its node so the handlers can reach its kernel.
					this.cmbQuestions.Items.Add( new DropDownStringItem( description, node) );

					// Are we displaying the result or the question?
					if ("out".Equals(node["CustomProperties"]))
					{
						RefreshOutValue( node, description );
					}
					else
					{
						CreateQuestion( node, description );
					}
				}
			}
		}

		private void RefreshOutValue(ComponentItemView node, string description)
		{
			ListViewItem item = this.lvResult.Items.Add(description);
			string val;
			// The node must already have a RelatedNodeId, which Compile gives every node named in
			// a rule.
			ObjectHandle kernel = (ObjectHandle) node["RelatedNodeId"];
			using( NativeNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as NativeNeuron )
			{
				val = layerContainer.VnGetValue(kernel).ToString();
			}
			item.SubItems.Add(val);
		}

		private void RefreshResults()
		{
			// Rebuilds only the result rows after a calculation; the question rows and their boxes
			// stay in place.
			this.lvResult.Items.Clear();

			for (int i = 0; i<m_vwvElexNodes.Count; i++) 
			{
				ComponentItemView node = m_vwvElexNodes[i];
				using( VectorView Precedents = node["Precedents"] as VectorView )
				{
					if("layer".Equals( node["CustomProperties"] ))
					{
						continue;
					}

					string description = Convert.ToString( node[KnownNames.Description] );
					
					// Are we displaying the result or the question?
					if ("out".Equals(node["CustomProperties"]))
					{
						this.RefreshOutValue( node, description );
					}
				}
			}

		}



		private void CreateQuestion(ComponentItemView node, string description)
		{
			this.pnlQuestions.SuspendLayout();
			int pnlWidth = this.pnlQuestions.ClientSize.Width;

			this.QuestionNum ++;
			this.QuestionRef[this.QuestionNum] = node;

			Label lbl = new Label();
			lbl.Parent = this.pnlQuestions;
			lbl.Text = description;
			// Rows are 30 pixels apart starting at 10, e.g. question 3 sits at y = 70. The box is
			// placed 10 pixels from the panel's right edge, and the label fills the width left
			// over, less 20.
			lbl.Location = new Point(5, (this.QuestionNum - 1) * 30 + 10);

			System.Windows.Forms.TextBox txt = new System.Windows.Forms.TextBox();
			txt.BorderStyle = BorderStyle.FixedSingle;
			txt.Parent = this.pnlQuestions;
			txt.Location = new Point( pnlWidth - txt.Width - 10, (this.QuestionNum - 1) * 30 + 10);

			lbl.Width = pnlWidth - txt.Width - 20;
			// The anchors keep the box against the right edge and stretch the label when the panel
			// is resized.
			lbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txt.Anchor = AnchorStyles.Top | AnchorStyles.Right;

			using( VectorView Precedents = node["Precedents"] as VectorView )
			{
				// A node with precedents gets its value from the calculation, so its box is
				// disabled and only shows results.
				if (Precedents.Count > 0) 
				{
					txt.Enabled = false;
				}

				txt.Text = "";

				this.TextBoxesRef[this.QuestionNum] = txt;
			}
			this.pnlQuestions.ResumeLayout();
		}


		private void btnSetValue_Click(object sender, System.EventArgs e)
		{
			// Assumes a combo item is selected. The text must parse as an int, or int.Parse throws
			// before anything is written.
			ComponentItemView node = (this.cmbQuestions.SelectedItem as DropDownStringItem).Value as ComponentItemView;
			ObjectHandle kernel = (ObjectHandle) node["RelatedNodeId"];
			using( NativeNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as NativeNeuron )
			{
				int val = int.Parse(this.txtValue.Text);
				layerContainer.VnSetValue(kernel, val);
			}
		}

		/// <summary>
		/// Blank boxes are skipped, so those kernels keep their current values, and so are the
		/// disabled boxes of nodes with precedents, whose values the calculation makes. Text that is
		/// not an integer throws FormatException from int.Parse.
		/// </summary>
		private void SetQuestionValues()
		{
			ComponentItemView node;

			// Keys run from 1 to QuestionNum to match the numbers CreateQuestion assigned.
			for (int i = 1; i <= this.QuestionNum ; i++)
			{
				node = (ComponentItemView) this.QuestionRef[i];

				if (((System.Windows.Forms.TextBox)this.TextBoxesRef[i]).Enabled && ((System.Windows.Forms.TextBox)this.TextBoxesRef[i]).Text.Trim() != "")
				{
					ObjectHandle kernel = (ObjectHandle) node["RelatedNodeId"];
					using( NativeNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as NativeNeuron )
					{
						int val = int.Parse(((System.Windows.Forms.TextBox)this.TextBoxesRef[i]).Text);
						layerContainer.VnSetValue(kernel, val);
					}
				}
			}
		}

		private void GetQuestionValues()
		{
			ComponentItemView node;


			// Writes each question's current kernel value into its box, disabled ones included, so
			// derived values appear and blank inputs are filled with what the kernel holds.
			for (int i = 1; i <= this.QuestionNum ; i++)
			{
				node = (ComponentItemView) this.QuestionRef[i];
				ObjectHandle kernel = (ObjectHandle) node["RelatedNodeId"];
				using( NativeNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as NativeNeuron )
				{
					int val = layerContainer.VnGetValue(kernel);
					((System.Windows.Forms.TextBox)this.TextBoxesRef[i]).Text = val.ToString();
				}
			}
		}



		private void btnCalculate_Click(object sender, System.EventArgs e)
		{
			Calculate();
		}

		public void Calculate()
		{
			// Inputs are written before calculating so they take part in the run.
			SetQuestionValues();

			using( NativeNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as NativeNeuron )
			{
				int iterations;
				// VnCalculate is called repeatedly, and the loop stops only when it returns zero
				// or less.
				do
				{
					iterations = layerContainer.VnCalculate();
				}
				while ( iterations > 0 );
			}

			// Results are refreshed and boxes filled only after the loop ends, so they show the
			// final values.
			RefreshResults();
			GetQuestionValues();
		}


		#endregion

		/// <summary>
		/// Shows the selected node's current kernel value in txtValue, where btnSetValue_Click
		/// reads it back.
		/// </summary>
		private void cmbQuestions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ComponentItemView node = (this.cmbQuestions.SelectedItem as DropDownStringItem).Value as ComponentItemView;
			ObjectHandle kernel = (ObjectHandle) node["RelatedNodeId"];
			using( NativeNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as NativeNeuron )
			{
				int val = layerContainer.VnGetValue(kernel);
				this.txtValue.Text = val.ToString();
			}
		}
	}
}
