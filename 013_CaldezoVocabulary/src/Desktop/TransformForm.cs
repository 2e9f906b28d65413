/*
 * A Windows Forms window that takes one word form from a text box and shows the output of one of
 * three operations in a read-only multiline box: transformation, morphological analysis or
 * lemmatization. Each button handler calls the matching public method, and each method builds a
 * new Transform from the current DomainContext and m_WMaster on every call. If an operation
 * throws, the form shows the exception's stack trace in a message box. The DomainContext property
 * keeps a subscription to the context's Disposing event, so the form closes itself when that
 * context is disposed.
 */
using System;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using Caldezo.Vocabulary.DataModel;
using Caldezo.Vocabulary.Library;
using Caldezo.Runtime;
using Caldezo.Integrator;

namespace Caldezo.Vocabulary.Desktop
{
    public class TransformForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private Button btnTransform;
        private Panel panel1;
        private TextBox txtResult;
        private TextBox txtWordForm;
        private Button btnMorphAnalysis;
        private Button btnLemmatize;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TransformForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Only fills the word box. Nothing is computed until a button is pressed or Enter is
        /// typed.
        /// </summary>
        public TransformForm(string WordForm)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            txtWordForm.Text = WordForm;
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
            this.txtWordForm = new TextBox();
            this.label1 = new Label();
            this.btnTransform = new Button();
            this.panel1 = new Panel();
            this.txtResult = new TextBox();
            this.btnMorphAnalysis = new Button();
            this.btnLemmatize = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtWordForm
            // 
            this.txtWordForm.Location = new System.Drawing.Point(80, 8);
            this.txtWordForm.Name = "txtWordForm";
            this.txtWordForm.TabIndex = 0;
            this.txtWordForm.Text = "";
            this.txtWordForm.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtWordForm_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Word Form:";
            // 
            // btnTransform
            // 
            this.btnTransform.Location = new System.Drawing.Point(192, 8);
            this.btnTransform.Name = "btnTransform";
            this.btnTransform.TabIndex = 2;
            this.btnTransform.Text = "Transform";
            this.btnTransform.Click += new System.EventHandler(this.btnTransform_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnLemmatize);
            this.panel1.Controls.Add(this.btnMorphAnalysis);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnTransform);
            this.panel1.Controls.Add(this.txtWordForm);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(472, 40);
            this.panel1.TabIndex = 3;
            // 
            // txtResult
            // 
            this.txtResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtResult.Location = new System.Drawing.Point(0, 40);
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ReadOnly = true;
            this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtResult.Size = new System.Drawing.Size(472, 421);
            this.txtResult.TabIndex = 4;
            this.txtResult.Text = "";
            // 
            // btnMorphAnalysis
            // 
            this.btnMorphAnalysis.Location = new System.Drawing.Point(272, 8);
            this.btnMorphAnalysis.Name = "btnMorphAnalysis";
            this.btnMorphAnalysis.Size = new System.Drawing.Size(104, 23);
            this.btnMorphAnalysis.TabIndex = 3;
            this.btnMorphAnalysis.Text = "Morph Analysis";
            this.btnMorphAnalysis.Click += new System.EventHandler(this.btnMorphAnalysis_Click);
            // 
            // btnLemmatize
            // 
            this.btnLemmatize.Location = new System.Drawing.Point(384, 8);
            this.btnLemmatize.Name = "btnLemmatize";
            this.btnLemmatize.TabIndex = 4;
            this.btnLemmatize.Text = "Lemmatize";
            this.btnLemmatize.Click += new System.EventHandler(this.btnLemmatize_Click);
            // 
            // TransformForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(472, 461);
            this.Controls.Add(this.txtResult);
            this.Controls.Add(this.panel1);
            this.Name = "TransformForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TransformForm";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The setter moves the Disposing handler from the old context to the new one, so only the
        /// current context can close the form. Assigning the instance already held does nothing,
        /// which keeps the handler from being added twice.
        /// </summary>
        public DomainContext DomainContext
        {
            get
            {
                return m_DomainContext;
            }
            set
            {
                if (m_DomainContext != value)
                {
                    if (m_DomainContext != null)
                    {
                        m_DomainContext.Disposing -= DomainContext_Disposing;
                    }
                    m_DomainContext = value;
                    if (m_DomainContext != null)
                    {
                        m_DomainContext.Disposing += DomainContext_Disposing;
                    }
                }
            }
        }
        private DomainContext m_DomainContext = null;

        /// <summary>
        /// The field is cleared directly rather than through the setter, so no unsubscription
        /// happens here before the form closes.
        /// </summary>
        private void DomainContext_Disposing(object sender, EventArgs e)
        {
            m_DomainContext = null;
            Close();
        }

        /// <summary>
        /// Passed to every Transform built by the three operations. It stays null unless a caller
        /// assigns it.
        /// </summary>
        public ISemiotics m_WMaster = null;
        /// <summary>
        /// Groups the results on two levels before printing: first by Statement, then by the pair
        /// of prefix and ending transforms. For example, two WordInfo items with different
        /// transforms that both hold forms with Statement "A" print one "Statement: A" header with
        /// two transform headers under it. Hashtable does not keep insertion order, so the order of
        /// the groups in the output is not fixed.
        /// </summary>
        public void Transform()
        {
            try
            {
                // Maps each Statement to an inner Hashtable, which maps a transform key to an
                // ArrayList of WordFormInfo.
                Hashtable hash = new Hashtable();
                Transform t = new Transform(DomainContext, m_WMaster);
                foreach (WordInfo wi in t.TransformWord(txtWordForm.Text))
                {
                    for(int i = 0; i < wi.WordFormInfoList.Count; i++)
                    {
                        Hashtable hs_in=null;
                        WordFormInfo wfi = (WordFormInfo)wi.WordFormInfoList[i];
                        if (hash.ContainsKey(wfi.Statement) == false)
                        {
                            hs_in = new Hashtable();
                            hash.Add(wfi.Statement, hs_in);
                        }
                        else
                        {
                            hs_in = (Hashtable)hash[wfi.Statement];
                        }

                        ArrayList al=null;
                        // This text is both the grouping key and the header printed for the group,
                        // so equal transform pairs within one Statement share a list.
                        string trans_key = "PrefixTransform: " + wi.PrefixTransform + "; EndingTransform: " + wi.EndingTransform;
                        if(hs_in.ContainsKey(trans_key) == false)
                        {
                            al=new ArrayList();
                            hs_in.Add(trans_key, al);
                        }
                        else
                        {
                            al=(ArrayList)hs_in[trans_key];
                        }
                        al.Add(wfi);
                    }
                }
                StringBuilder s2=new StringBuilder();

                foreach(DictionaryEntry de in hash)
                {
                    s2.Append("Statement: " + de.Key.ToString() + System.Environment.NewLine);
                    Hashtable hs=(Hashtable)de.Value;

                    foreach(DictionaryEntry de_in in hs)
                    {
                        s2.Append(de_in.Key.ToString()+ System.Environment.NewLine);
                        ArrayList al=(ArrayList)de_in.Value;

                        for(int i=0; i < al.Count; i++)
                        {
                            WordFormInfo wfi=(WordFormInfo)al[i];
                            s2.Append(wfi.Word + "; Specifier: " + wfi.SpecifierName + " (");
                            for (int j = 0; j < wfi.AttributesList.Count; j++)
                            {
                                AttributeInfo AI = (AttributeInfo)wfi.AttributesList[j];
                                s2.Append(AI.DisplayName);
                                // The comma goes only between attributes, so a form with no
                                // attributes prints "()".
                                if (j + 1 < wfi.AttributesList.Count)
                                {
                                    s2.Append(", ");
                                }
                            }
                            s2.Append(")" + System.Environment.NewLine);
                        }
                    }
                }
                // The box is assigned only after the whole text is built, so a failure keeps the
                // earlier result visible.
                txtResult.Text = s2.ToString();
            }
            catch (Exception ex)
            {
                // Only the stack trace is shown, not the exception message.
                MessageBox.Show(ex.StackTrace);
            }
        }


        /// <summary>
        /// Prints one flat line per WordFormInfo, in the order the analysis returns them, with no
        /// grouping. The box is cleared first, and lines are appended to it directly, so a failure
        /// partway through leaves the lines already written.
        /// </summary>
        public void MorphAnalysis()
        {
            try
            {
                txtResult.Text = "";
                Transform transform = null;
                transform = new Transform(DomainContext, m_WMaster);
                foreach (WordInfo cwi in transform.MorphologicalAnalysisOfWord(txtWordForm.Text))
                {
                    for (int i = 0; i < cwi.WordFormInfoList.Count; i++)
                    {
                        WordFormInfo cwfi = null;
                        cwfi = (WordFormInfo)cwi.WordFormInfoList[i];

                        txtResult.Text += "Word: " + cwfi.Word + "; Specifier=" + cwfi.SpecifierName + "; PrefixTransform=" + cwi.PrefixTransform + "; EndingTransform=" + cwi.EndingTransform + "; Statement=" + cwfi.Statement + "; (";
                        for (int j = 0; j < cwfi.AttributesList.Count; j++)
                        {
                            AttributeInfo EAI = (AttributeInfo)cwfi.AttributesList[j];
                            txtResult.Text += EAI.DisplayName + ", ";
                        }
                        // Every attribute was followed by ", ", so the last two characters are
                        // cut. For example, attributes X and Y give "(X, Y, ", which becomes "(X,
                        // Y" before ")" is added. With no attributes nothing is cut, and the line
                        // ends in "()".
                        if (cwfi.AttributesList.Count > 0)
                            txtResult.Text = txtResult.Text.Substring(0, txtResult.Text.Length - 2);
                        txtResult.Text += ")" + System.Environment.NewLine;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.StackTrace);
            }
        }

        /// <summary>
        /// Prints a transform header for each returned WordInfo and then its words. A Statement
        /// header appears only when the Statement differs from the previous form's Statement, so
        /// forms must be adjacent to share a header.
        /// </summary>
        public void Lemmatize()
        {
            try
            {
                txtResult.Text = "";
                Transform transform = null;
                transform = new Transform(DomainContext, m_WMaster);

                WordInfo[] cwi_array = transform.Lemmatize(txtWordForm.Text);
                // An empty result means no lemma was found, and the not-found message is shown
                // instead.
                if (cwi_array != null && cwi_array.Length > 0)
                {
                    for (int i = 0; i < cwi_array.Length; i++)
                    {
                        txtResult.Text += "PrefixTransform: " + cwi_array[i].PrefixTransform;
                        txtResult.Text += "; EndingTransform: " + cwi_array[i].EndingTransform + System.Environment.NewLine;
                        // Reset for each WordInfo, so every WordInfo repeats its first Statement
                        // header. A Statement equal to "" never gets a header.
                        string ts = "";
                        for (int j = 0; j < cwi_array[i].WordFormInfoList.Count; j++)
                        {
                            WordFormInfo cwfi = null;
                            cwfi = (WordFormInfo)cwi_array[i].WordFormInfoList[j];
                            if (ts != cwfi.Statement)
                            {
                                txtResult.Text += "Statement: " + cwfi.Statement + System.Environment.NewLine;
                                ts = cwfi.Statement;
                            }
                            txtResult.Text += cwfi.Word + System.Environment.NewLine;
                        }
                    }
                }
                else
                {
                    txtResult.Text = "Лемма не найдена.";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.StackTrace);
            }
        }

        /// <summary>
        /// The three click handlers only forward to the public methods, which can also be called
        /// from outside the form.
        /// </summary>
        private void btnTransform_Click(object sender, EventArgs e)
        {
            Transform();
        }

        private void btnMorphAnalysis_Click(object sender, EventArgs e)
        {
            MorphAnalysis();
        }

        private void btnLemmatize_Click(object sender, EventArgs e)
        {
            Lemmatize();
        }

        private void txtWordForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter arrives as '\r'. Marking it handled keeps the key from reaching the single-line
            // box, and only Transform runs on Enter.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                btnTransform_Click(sender, e);
            }
        }
    }
}
