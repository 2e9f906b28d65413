/*
 * A window over the vocabulary database that shows one table at a time in a grid, runs word tests
 * in a TransformForm, imports and exports CSV files and builds a list of every word form.
 * SetConnector subscribes to the domain context's Disposing event, and PreInit or PreOpen then
 * sets m_WMaster from the connector's workspace. That master is handed to every TransformForm,
 * importer and exporter the form creates. CreateWordsList first collects the flexia lists of all
 * transforms, then merges the prefix and ending lists for each statement around its stem. Dispose
 * releases the bound view and the master, and shuts the domain context down while the connector is
 * still set.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Caldezo.Data;
using Caldezo.Windows.Forms;

using Caldezo.Runtime;
using Caldezo.Management;
using Utilites = Caldezo.Management.Utilites;


namespace Caldezo.Vocabulary
{
	/// <summary>
	/// Отдельное рабочее окно несколько уровней вложенности.
	/// </summary>
	public class VocabularyDatabaseForm : DesktopComponent
	{
		#region Fields
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		/// <summary>
		/// View bound to the grid by the table list; it is disposed when another table is picked
		/// and in Dispose.
		/// </summary>
		private TableView m_TableView;
		public System.Windows.Forms.DataGrid m_DataGrid1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox m_txtWordForm;
		private System.Windows.Forms.Button m_btnTransform;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnMorphAnalysis;
		private System.Windows.Forms.Button btnLemmatize;
		private System.Windows.Forms.ListBox m_lstTables;
		/// <summary>
		/// Set by PreInit or PreOpen and passed on to each TransformForm, importer and exporter;
		/// disposed and nulled in Dispose.
		/// </summary>
		public ISemiotics m_WMaster=null;
		/// <summary>
		/// Shut down in Dispose when non-null.
		/// </summary>
		Caldezo.Integrator.DomainContext m_SecondDomain=null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructors
		/// <summary>
		/// конструктор
		/// </summary>
		public VocabularyDatabaseForm():base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The word box takes the focus first: Mono's DataGrid throws when it loses the focus
			// before it has a data source.
			this.ActiveControl=this.m_txtWordForm;
			m_TableView=null;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Per-transform data that CreateWordsList collects: the transform's name, its flexia list
		/// keyed by handle, and the text of its primary specifier.
		/// </summary>
		private class ForExportWords
		{
			public string PrimarySpecFlexia ;
			public string TransformName;
			public SortedList FlexiaList;
			public ForExportWords()
			{
				PrimarySpecFlexia="";
				TransformName="";
				FlexiaList=null;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases the bound view, the designer components and the master first, then the
			// second domain, and last the connector's domain context.
			if(disposing)
			{
				if (m_TableView !=null)
					m_TableView.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
				if(m_WMaster!=null)
				{
					m_WMaster.Dispose();
					m_WMaster=null;
				}
				if (m_SecondDomain !=null)
				{
					m_SecondDomain.Shutdown();
				}
				// The context is read into a local while the connector is still set, and the
				// connector is nulled before Shutdown. If Shutdown raises Disposing,
				// DomainContext_Disposing then sees a null connector and does not call Dispose
				// again.
				if(m_Connector!=null)
				{
					Caldezo.Integrator.DomainContext context;
					context=this.DomainContext;
					m_Connector=null;
					context.Shutdown();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.m_DataGrid1 = new System.Windows.Forms.DataGrid();
			this.m_lstTables = new System.Windows.Forms.ListBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_btnTransform = new System.Windows.Forms.Button();
			this.m_txtWordForm = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnMorphAnalysis = new System.Windows.Forms.Button();
			this.btnLemmatize = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_DataGrid1)).BeginInit();
			this.panel1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Dock = DockStyle.Bottom;
			this.lblMessage.Location = new System.Drawing.Point(0, 453);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(920, 24);
			this.lblMessage.TabIndex = 4;
			this.lblMessage.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// m_DataGrid1
			// 
			this.m_DataGrid1.DataMember = "";
			this.m_DataGrid1.Dock = DockStyle.Fill;
			this.m_DataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_DataGrid1.Location = new System.Drawing.Point(200, 0);
			this.m_DataGrid1.Name = "m_DataGrid1";
			this.m_DataGrid1.Size = new System.Drawing.Size(720, 453);
			this.m_DataGrid1.TabIndex = 8;
			// 
			// m_lstTables
			// 
			this.m_lstTables.IntegralHeight = false;
			this.m_lstTables.Items.AddRange(new object[] {
															"ZlAttributes",
															"ZlSpecifiers",
															"ZlTransforms",
															"ZlStatements"});
			this.m_lstTables.Location = new System.Drawing.Point(8, 16);
			this.m_lstTables.Name = "m_lstTables";
			this.m_lstTables.Size = new System.Drawing.Size(168, 80);
			this.m_lstTables.TabIndex = 9;
			this.m_lstTables.SelectedIndexChanged += new System.EventHandler(this.m_lstTables_SelectedIndexChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBox2);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Dock = DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(200, 453);
			this.panel1.TabIndex = 10;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.m_lstTables);
			this.groupBox2.Location = new System.Drawing.Point(8, 336);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(184, 104);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Tables list";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnLemmatize);
			this.groupBox1.Controls.Add(this.btnMorphAnalysis);
			this.groupBox1.Controls.Add(this.m_btnTransform);
			this.groupBox1.Controls.Add(this.m_txtWordForm);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(184, 144);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Test 1";
			// 
			// m_btnTransform
			// 
			this.m_btnTransform.Location = new System.Drawing.Point(8, 64);
			this.m_btnTransform.Name = "m_btnTransform";
			this.m_btnTransform.Size = new System.Drawing.Size(168, 23);
			this.m_btnTransform.TabIndex = 2;
			this.m_btnTransform.Text = "Transform";
			this.m_btnTransform.Click += new System.EventHandler(this.m_btnTransform_Click);
			// 
			// m_txtWordForm
			// 
			this.m_txtWordForm.Location = new System.Drawing.Point(8, 40);
			this.m_txtWordForm.Name = "m_txtWordForm";
			this.m_txtWordForm.Size = new System.Drawing.Size(168, 20);
			this.m_txtWordForm.TabIndex = 1;
			this.m_txtWordForm.Text = "";
			this.m_txtWordForm.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_txtWordForm_KeyPress);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "WordBase:";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// btnMorphAnalysis
			// 
			this.btnMorphAnalysis.Location = new System.Drawing.Point(8, 88);
			this.btnMorphAnalysis.Name = "btnMorphAnalysis";
			this.btnMorphAnalysis.Size = new System.Drawing.Size(168, 23);
			this.btnMorphAnalysis.TabIndex = 3;
			this.btnMorphAnalysis.Text = "Morphological Analysis";
			this.btnMorphAnalysis.Click += new System.EventHandler(this.btnMorphAnalysis_Click);
			// 
			// btnLemmatize
			// 
			this.btnLemmatize.Location = new System.Drawing.Point(8, 112);
			this.btnLemmatize.Name = "btnLemmatize";
			this.btnLemmatize.Size = new System.Drawing.Size(168, 23);
			this.btnLemmatize.TabIndex = 4;
			this.btnLemmatize.Text = "Lemmatize";
			this.btnLemmatize.Click += new System.EventHandler(this.btnLemmatize_Click);
			// 
			// VocabularyDatabaseForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(920, 477);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this.m_DataGrid1,
																	  this.panel1,
																	  this.lblMessage});
			this.Name = "VocabularyDatabaseForm";
			this.Text = "Caldezo Vocabulary ";
			this.Load += new System.EventHandler(this.VocabularyDatabaseForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_DataGrid1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the number of ZlStatements rows and puts the database file name in the title; any
		/// exception goes to the application's handler, so the form still opens.
		/// </summary>
		private void VocabularyDatabaseForm_Load(object sender, System.EventArgs e)
		{
			int Count=0;
			try
			{
				using(TableView tv=Utilites.GetView(DomainContext,"ZlStatements" ))
				{
					Count=tv.Count;
				}
				SetStatusBarMessage("Колличество стейтментов в базе: "+Count);
				this.Text=DomainContext.FileName;
			}
			catch (Exception ex)
			{
				Caldezo.Windows.Forms.Application.Instance.ProcessException(ex,"");
			}
		}

		/// <summary>
		/// Creates a scalar object at handle 60002 in the workspace sector and creates a new
		/// HFacade master with its own sector. It then stores that sector's handle as the component
		/// of connector 60002, where PreOpen looks for it.
		/// </summary>
		public void PreInit()
		{
			using(NativeSector w=(NativeSector)m_Connector.Workspace.GetSector())
			{
				w.Newobj(new ObjectHandle(60002),KernelObjectKindId.Scalar);
			}
			m_WMaster=HFacade.CreateInstance(m_Connector.Workspace);
			ObjectHandle mh=m_WMaster.CreateSector();
			{
				using(IConnector k=m_Connector.Workspace.AttachConnector(new ObjectHandle(60002)))
				{
					k.Component=mh;
				}
			}
		}

		/// <summary>
		/// Reads the sector handles stored under 60001 and 60002 and revives an LFacade master from
		/// the first when it is set, or else an HFacade master from the second. When neither is
		/// set, m_WMaster is left as it was.
		/// </summary>
		public void PreOpen()
		{
			ObjectHandle ml=ObjectHandle.Null;
			ObjectHandle mh=ObjectHandle.Null;
			using(IConnector ck=m_Connector.Workspace.AttachConnector(new ObjectHandle(60001)))
			{
				// A connector that does not attach leaves the handle at Null, so that branch is
				// skipped below.
				if (ck!=null)
					ml=(ObjectHandle)ck.Component;
			}
			using(IConnector ck=m_Connector.Workspace.AttachConnector(new ObjectHandle(60002)))
			{
				if (ck!=null)
					mh=(ObjectHandle)ck.Component;
			}
			if (ml!=ObjectHandle.Null)
			{
				m_WMaster=LFacade.CreateInstance(m_Connector.Workspace);
				m_WMaster.ReviveSector(ml);
			}
			else if (mh!=ObjectHandle.Null)
			{
				m_WMaster=HFacade.CreateInstance(m_Connector.Workspace);
				m_WMaster.ReviveSector(mh);
			}
		}

		/// <summary>
		/// After the base class stores the connector, the form listens for its domain context going
		/// away.
		/// </summary>
		protected override void SetConnector(SerializeDirection direction, IConnector connector)
		{
			base.SetConnector (direction, connector);

			this.DomainContext.Disposing+=new EventHandler(DomainContext_Disposing);
		}

		/// <summary>
		/// The connector is cleared before Dispose, so Dispose skips shutting down a context that
		/// is already being disposed.
		/// </summary>
		private void DomainContext_Disposing(object sender, EventArgs e)
		{
			if (this.m_Connector!=null)
			{
				m_Connector=null;
				Dispose();
			}
		}

		#region IConnectorHost Members

		/// <summary>
		/// Parses the text with the master and attaches a connector for the first handle it
		/// returns; returns null when the parse gives null or no handles.
		/// </summary>
		private IComposite AttachString(string text)
		{
			ObjectHandle[] items=this.m_WMaster.ParseToken(text,false);
			if (items!=null && items.Length>0)
				return this.m_WMaster.AttachConnector(items[0]);
			return null;
		}
		/// <summary>
		/// Keeps only the text before the first ';' and appends the new message, so the label holds
		/// the first message plus the latest one. Example: "A; B" followed by "C" gives "A; C"; an
		/// empty label followed by "C" gives just "C".
		/// </summary>
		public void SetStatusBarMessage(string message)
		{
			int pos=lblMessage.Text.IndexOf(";");
			if (pos!=-1)
				this.lblMessage.Text=this.lblMessage.Text.Substring(0,pos);

			if (this.lblMessage.Text!="")
				this.lblMessage.Text+="; ";
			this.lblMessage.Text+=message;
		}
		#endregion

		/// <summary>
		/// Opens an empty TransformForm as an MDI sibling that shares this form's domain context
		/// and master.
		/// </summary>
		public void Test()
		{
			Caldezo.Vocabulary.Desktop.TransformForm f=new Caldezo.Vocabulary.Desktop.TransformForm();
			f.DomainContext=base.DomainContext;
			f.m_WMaster=this.m_WMaster;
			f.MdiParent=base.MdiParent;
			f.Show();
		}

		#region New position from menu
		/// <summary>
		/// Runs only when the options dialog returns OK and exports each table the user ticked, in
		/// the order attributes, specifiers, transforms, statements. IsAddEndings affects only the
		/// statements export; the files go under the startup path.
		/// </summary>
		public void ExportCSVFiles()
		{
			Caldezo.Vocabulary.Desktop.ExportCSVForm f=new Caldezo.Vocabulary.Desktop.ExportCSVForm();
			if (f.ShowDialog()==DialogResult.OK)
			{
				WorkInfo.ShowWindow("Подождите. Выполняется экспорт данных.",base.MdiParent);
				string mypath=System.Windows.Forms.Application.StartupPath;
				Caldezo.Vocabulary.Desktop.ExportCSV exCsv=new Caldezo.Vocabulary.Desktop.ExportCSV(base.DomainContext,m_WMaster as HFacade);
				if (f.IsExportAttributes)
					exCsv.ExportZlAttributes(mypath);
				if (f.IsExportSpecifiers)
					exCsv.ExportZlSpecifiers(mypath);
				if (f.IsExportTransforms)
					exCsv.ExportZlTransforms(mypath);
				if (f.IsExportStatements)
					exCsv.ExportZlStatements(mypath,f.IsAddEndings);
				WorkInfo.HideWindow();
				MessageBox.Show("Экспортированные файлы находятся в папке "+mypath+"\\Export");
				SetStatusBarMessage("Экспортированные файлы находятся в папке "+mypath+"\\Export");
			}
		}

		/// <summary>
		/// Describes two columns for the chosen file: Attributes, stored as a vector that refers to
		/// ZlAttributes, and Description, stored as a standard field. After the import or a cancel,
		/// the grid is bound to ZlSpecifiers.
		/// </summary>
		public void ImportZlSpecifiers()
		{
			Caldezo.Vocabulary.Desktop.FileInfo fi=null;
			Caldezo.Vocabulary.Desktop.ImportCSV ic=new Caldezo.Vocabulary.Desktop.ImportCSV(base.DomainContext,m_WMaster);
			fi=WorkInFile.LoadFile("ZlSpecifiers.csv","ZlSpecifiers.csv|ZlSpecifiers.csv|*.sp.csv|*.sp.csv|*.*|*.*");
			if (fi!=null)
			{
				WorkInfo.ShowWindow("Подождите. Выполняется импорт ZlSpecifiers.csv.",base.MdiParent);
				fi.FieldsInfo.Add(new Caldezo.Vocabulary.Desktop.FieldInfo("Attributes","ZlAttributes","ZlAttributes",true,Caldezo.Vocabulary.Desktop.WayOfDataRecording.Vector));
				fi.FieldsInfo.Add(new Caldezo.Vocabulary.Desktop.FieldInfo("Description","Description","",true,Caldezo.Vocabulary.Desktop.WayOfDataRecording.Standard));
				ic.ImportZlSpecifiers(fi);
				WorkInfo.HideWindow();
				SetStatusBarMessage("Импорт ZlSpecifiers.csv завершон.");
			}
			else
			{
				SetStatusBarMessage("Импорт ZlSpecifiers.csv отменён.");
			}
			TableView tCoAt=Utilites.GetView(base.DomainContext,"ZlSpecifiers");
			m_DataGrid1.DataSource=tCoAt;
		}

		/// <summary>
		/// Imports three standard fields, Name, DisplayName and Description, through the generic
		/// ImportData into ZlAttributes; after the import or a cancel, the grid is bound to
		/// ZlAttributes.
		/// </summary>
		public void ImportZlAttributes()
		{
			Caldezo.Vocabulary.Desktop.FileInfo fi=null;
			Caldezo.Vocabulary.Desktop.ImportCSV ic=new Caldezo.Vocabulary.Desktop.ImportCSV(base.DomainContext,m_WMaster);
			fi=WorkInFile.LoadFile("ZlAttributes.csv","ZlAttributes.csv|ZlAttributes.csv|*.at.csv|*.at.csv|*.*|*.*");
			if (fi!=null)
			{
				WorkInfo.ShowWindow("Подождите. Выполняется импорт ZlAttributes.csv.",base.MdiParent);
				fi.FieldsInfo.Add(new Caldezo.Vocabulary.Desktop.FieldInfo("Name","Name","",true,Caldezo.Vocabulary.Desktop.WayOfDataRecording.Standard));
				fi.FieldsInfo.Add(new Caldezo.Vocabulary.Desktop.FieldInfo("DisplayName","DisplayName","",true,Caldezo.Vocabulary.Desktop.WayOfDataRecording.Standard));
				fi.FieldsInfo.Add(new Caldezo.Vocabulary.Desktop.FieldInfo("Description","Description","",true,Caldezo.Vocabulary.Desktop.WayOfDataRecording.Standard));
				ic.ImportData("ZlAttributes",fi,"");
				WorkInfo.HideWindow();
				SetStatusBarMessage("Импорт ZlAttributes.csv завершон.");
			}
			else
			{
				SetStatusBarMessage("Импорт ZlTAttributes.csv отменён.");
			}
			TableView tCoAt=Utilites.GetView(base.DomainContext,"ZlAttributes");
			m_DataGrid1.DataSource=tCoAt;
		}


		private void m_lstTables_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string tableName=m_lstTables.SelectedItem.ToString();
			// The previous view is disposed before it is replaced, so only one view opened from
			// the list stays live.
			if (m_TableView !=null)
				m_TableView.Dispose();
            
			m_TableView=Utilites.GetView(base.DomainContext,tableName);
			m_DataGrid1.DataSource=m_TableView;
			SetStatusBarMessage("Выбрана таблица: "+tableName);
		}


		/// <summary>
		/// Each of the three test buttons opens a new TransformForm for the word in the box,
		/// sharing the context and master, and shows it before running its action.
		/// </summary>
		private void m_btnTransform_Click(object sender, System.EventArgs e)
		{
			Caldezo.Vocabulary.Desktop.TransformForm f=new Caldezo.Vocabulary.Desktop.TransformForm(m_txtWordForm.Text);
			f.DomainContext=base.DomainContext;
			f.m_WMaster=this.m_WMaster;
			f.MdiParent=base.MdiParent;
			f.Show();
			f.Transform();
		}

		private void btnMorphAnalysis_Click(object sender, System.EventArgs e)
		{
			Caldezo.Vocabulary.Desktop.TransformForm f=new Caldezo.Vocabulary.Desktop.TransformForm(m_txtWordForm.Text);
			f.DomainContext=base.DomainContext;
			f.m_WMaster=this.m_WMaster;
			f.MdiParent=base.MdiParent;
			f.Show();
			f.MorphAnalysis();
		}

		private void btnLemmatize_Click(object sender, System.EventArgs e)
		{
			Caldezo.Vocabulary.Desktop.TransformForm f=new Caldezo.Vocabulary.Desktop.TransformForm(m_txtWordForm.Text);
			f.DomainContext=base.DomainContext;
			f.m_WMaster=this.m_WMaster;
			f.MdiParent=base.MdiParent;
			f.Show();
			f.Lemmatize();
		}
		/// <summary>
		/// метод, присоединяющий ZlAttribute, если такой атрибут есть в вокабуляр
		/// </summary>
		/// <param name="vv"></param>
		/// <param name="AttributeHandle">Дескриптор атрибута. Атрибут может иметь два Дескриптора:
		/// 1. Дескриптор, прописанный в таблице базы Attributes для VocabularyOwner.master из словаря
		/// 2. Дескриптор, прописанный базы Attributes для того словаря, для которого переносятся данные. При переносе данных из одного словаря в другой, дескрипторы атрибутов и везде где они используются меняются. Для того, чтобы получить дескриптор атрибута, для соответствующего владельца (VocabularyOwner.master) нужно использовать метод ObtainHandle </param>
		private void EngageConnector(VectorView vv, int AttributeHandle)
		{
			ObjectHandle oh=new ObjectHandle(AttributeHandle);
			// A handle that the vector already holds is left alone; otherwise the connector is
			// attached, engaged and disposed at once.
			if (!vv.ContainsObject(oh))
			{
				using (IComposite ci=base.DomainContext.AttachConnector(oh))
				{
					vv.EngageConnector(oh,ci);
				}
			}
		}

		/// <summary>
		/// Создание списка слов
		/// </summary>
		public void CreateWordsList()
		{
			int WordCount=0;
			int StatementCount=0;
			// Filled from ZlTransforms and keyed by each transform's ground handle, which is how
			// statements refer to their prefix and ending models.
			Hashtable htPrefixAndEndingTransforms=new Hashtable(); 
			DateTime d1=DateTime.Now;
			FileStream fs1=null, fs=null;
			try
			{
				WorkInfo.ShowWindow("Подождите. Выполняется создание списка слов в текстовом файле.",base.MdiParent);
				string mypath=System.Windows.Forms.Application.StartupPath;
				// FileStream does not create folders, so a missing Export folder throws here and
				// the catch below reports it.
				fs1=new FileStream(Path.Combine(mypath,"Export","ZlWordsList.log"),FileMode.Create);
				StreamWriter sw1=new StreamWriter(fs1,Encoding.GetEncoding(1251));
				sw1.WriteLine("TransformHandle; TransformName; PrimSpecHandle; PrimarySpecEnding");
				using(TableView tv=Utilites.GetView(base.DomainContext,"ZlTransforms" ))
				{
					for (int i=0; i<tv.Count; i++)
					{
						ComponentItemView civ=tv[i];
						using (IComposite ic=base.DomainContext.AttachConnector(civ.ObjectHandle))
						{
							ZlTransform zt=(ZlTransform)ic.Component;
							ForExportWords fe=new ForExportWords();
							fe.TransformName=Convert.ToString(Caldezo.Integrator.Utilites.ObtainComponent((IContainer)ic,Caldezo.Specialized.Concepts.NameAttribute));
							fe.FlexiaList=ZlTransform.GetFlexiaSortedList(ic);
							ObjectHandle pSpHandle=(ObjectHandle)zt.GetAttributeVal("PrimarySpecifier");
							fe.PrimarySpecFlexia=zt.GetAttributeComponent(pSpHandle).ToString();
							// Hashtable.Add throws on a duplicate key, so two transforms with the
							// same ground handle end the whole run in the catch.
							htPrefixAndEndingTransforms.Add(ic.GroundHandle,fe);
							sw1.WriteLine(civ.ObjectHandle.ToString()+"; "+fe.TransformName+"; "+pSpHandle.ToString()+"; "+fe.PrimarySpecFlexia);
							sw1.Flush();

						}
					}
				}
				sw1.Flush();
				sw1.Close();
				fs1.Close();
				fs=new FileStream(Path.Combine(mypath,"Export","ZlWordsList.csv"),FileMode.Create);
				StreamWriter sw=new StreamWriter(fs,Encoding.GetEncoding(1251));

				Utilites.ResolveHandle(base.DomainContext,"Attributes","Name",Concepts.KnownNames.PrefixModel);
				Utilites.ResolveHandle(base.DomainContext,"Attributes","Name",Concepts.KnownNames.EndingModel);

				// Cache of merged flexia lists keyed by "prefixName;endingName", so each pair of
				// transforms is merged only once. Example: prefix transform P1 with no ending
				// transform gives the key "P1;".
				SortedList prefixAndEndingTransforms=new SortedList();
				SortedList TempSL=null;
				ArrayList ar=new ArrayList();
				using(TableView tv3=Utilites.GetView(base.DomainContext,"ZlStatements"))
				{
					StatementCount=tv3.Count;
					for (int i=0; i<tv3.Count; i++)
					{
						ComponentItemView civ=tv3[i];
						using(IComposite IC=civ.GetComposite())
						{
							ZlStatement zs=(ZlStatement)IC.Component;

							ObjectHandle PMG=zs.PrefixModelGround;
							ObjectHandle EMG=zs.EndingModelGround;

							// A ground handle with no matching transform gives null here, and that
							// side of the key stays empty.
							ForExportWords te=htPrefixAndEndingTransforms[PMG] as ForExportWords;
							ForExportWords tet=htPrefixAndEndingTransforms[EMG] as ForExportWords;
							string TransformsName="";
							if (te!=null)
								TransformsName+=te.TransformName;
							TransformsName+=";";
							if (tet!=null)
								TransformsName+=tet.TransformName;

							string stemmString=zs.ToString();
					
							// The two flexia lists are merged like a merge step over keys sorted
							// by handle; this relies on SortedList order matching the ToInt32
							// comparisons. Example: prefix keys {3,5} and ending keys {3,4} give 3
							// with both prefix and ending, then 4 with only an ending, then 5 with
							// only a prefix, and the loop stops when both lists run out.
							if (!prefixAndEndingTransforms.ContainsKey(TransformsName))
							{
						
								int prefNum=0;
								int endNum=0;
								ObjectHandle flexName=ObjectHandle.Null;
								TempSL=new SortedList();
								prefixAndEndingTransforms.Add(TransformsName,TempSL);
								while (true)
								{
									ObjectHandle te_key=ObjectHandle.Null;
									ObjectHandle tet_key=ObjectHandle.Null;
									string itm1="";
									string itm2="";
									if (te!=null && te.FlexiaList.Count>prefNum)
									{
										te_key=(ObjectHandle)te.FlexiaList.GetKey(prefNum);
										itm1=te.FlexiaList.GetByIndex(prefNum).ToString();
									}
									if (tet!=null && tet.FlexiaList.Count>endNum)
									{
										tet_key=(ObjectHandle)tet.FlexiaList.GetKey(endNum);
										itm2=tet.FlexiaList.GetByIndex(endNum).ToString();
									}
							
									Flexias fl=new Flexias();

									// Equal handles combine into one entry and both positions
									// advance; otherwise the smaller handle is taken and only its
									// list advances.
									if (te_key.ToInt32()==tet_key.ToInt32() &&
										te_key!=ObjectHandle.Null && tet_key!=ObjectHandle.Null)
									{
										fl.Prefix=itm1;
										fl.Ending=itm2;
										flexName=te_key;
										prefNum=prefNum+1;
										endNum=endNum+1;
									}
									else if (te_key.ToInt32()<tet_key.ToInt32() && 
										te_key!=ObjectHandle.Null)
									{
										fl.Prefix=itm1;
										flexName=te_key;
										prefNum=prefNum+1;
									}
									else if (te_key.ToInt32()>tet_key.ToInt32() && 
										tet_key!=ObjectHandle.Null)
									{
										fl.Ending=itm2;
										flexName=tet_key;
										endNum=endNum+1;
									}
									else
									{
										// Reached when the comparisons above give no order, which
										// includes the case where one side is Null; when both
										// sides are Null, every flexia has been used.
										if (te_key==ObjectHandle.Null && tet_key==ObjectHandle.Null)
										{
											break;
										}
										else if (te_key==ObjectHandle.Null && tet_key!=ObjectHandle.Null)
										{
											fl.Ending=itm2;
											flexName=tet_key;
											endNum=endNum+1;
										}
										else if (te_key!=ObjectHandle.Null && tet_key==ObjectHandle.Null)
										{
											fl.Prefix=itm1;
											flexName=te_key;
											prefNum=prefNum+1;
										}
									}
									TempSL.Add(flexName,fl);
								}
							}
							else
							{
								TempSL=(SortedList)prefixAndEndingTransforms[TransformsName];
							}

							// Each statement adds one word per merged entry: prefix, then the stem
							// from the statement's text, then ending.
							for (int i1=0; i1<TempSL.Count; i1++)
							{
								Flexias fl=(Flexias)TempSL.GetByIndex(i1);
								string te1=fl.Prefix+stemmString+fl.Ending;
								ar.Add(te1);
								WordCount++;
							}
						}
					}
				}
				// All words are held in memory and sorted with the default comparer, which
				// compares strings by culture, before being written out one per line.
				ar.Sort();
				for (int i1=0; i1<ar.Count; i1++)
				{
					string zapis=ar[i1].ToString();
					sw.WriteLine(zapis);
					sw.Flush();
				}

				sw.Flush();
				sw.Close();
				fs.Close();
				WorkInfo.HideWindow();
				DateTime d2=DateTime.Now;
				// WordCount counts every generated form, duplicates included, and the time covers
				// the whole run from the first file.
				MessageBox.Show("Колличество слов в базе: "+WordCount.ToString()+"; Колличество стейтментов: "+StatementCount.ToString()+"; Время, потраченное на обработку: "+(d2-d1).ToString());
				SetStatusBarMessage("Экспортированные файлы находятся в папке "+mypath+"\\Export");
			}
			catch (Exception e)
			{
				// The files are released on an error too.
				if (fs1!=null)
					fs1.Close();
				if (fs!=null)
					fs.Close();
				WorkInfo.HideWindow();
				Caldezo.Windows.Forms.Application.Instance.ProcessException(e,"");
			}
		}
		#endregion

		/// <summary>
		/// Pairs the collected data of a prefix transform and an ending transform.
		/// </summary>
		private class PrefixAndEndingTransforms
		{
			public ForExportWords PrefixTransInfo;
			public ForExportWords EndingTransInfo;
			public PrefixAndEndingTransforms()
			{
				PrefixTransInfo=null;
				EndingTransInfo=null;
			}
		}
		/// <summary>
		/// Adds the comparison of prefix transform names to the comparison of ending transform
		/// names; a null argument counts as having empty names. Example: equal prefix names give
		/// t1=0, so the ending names decide the result.
		/// </summary>
		private class PrefixAndEndingTransformsComparer : IComparer
		{
			//Сравнение по именам трансформов
			public int Compare(object x, object y)
			{
				string TMP =string.Empty;
				string TMP1=string.Empty;
				string TMP2=string.Empty;
				string TMP3=string.Empty;
				PrefixAndEndingTransforms seed1=null;
				PrefixAndEndingTransforms seed2=null;
				if (x!=null)
				{
					seed1=(PrefixAndEndingTransforms)x;
					TMP=seed1.PrefixTransInfo.TransformName;
					TMP2=seed1.EndingTransInfo.TransformName;
				}
				if (y!=null)
				{
					seed2=(PrefixAndEndingTransforms)y; 
					TMP1=seed2.PrefixTransInfo.TransformName;
					TMP3=seed2.EndingTransInfo.TransformName;
				}
				int t1=String.Compare(TMP,TMP1);
				int t2=String.Compare(TMP2,TMP3);
				return t1+t2;
			}
		}
		/// <summary>
		/// One merged slot: the prefix and ending text for a handle, left empty on the side that
		/// has no form for it.
		/// </summary>
		private class Flexias
		{
			public string Prefix;
			public string Ending;
			public Flexias()
			{
				Prefix="";
				Ending="";
			}
		}

		private void m_txtWordForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter sends '\r'. Marking it handled keeps it out of the single-line box, and Enter
			// runs Transform.
			if (e.KeyChar=='\r')
			{
				e.Handled=true;
				this.m_btnTransform_Click(sender, e);
			}
		}
		#endregion


	}
}
