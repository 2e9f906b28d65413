/*
 * Enables the vocabulary commands of the primary window while a dictionary form is active, and
 * answers the New, Import and Export messages. New builds a database through
 * CreateAndOpenDB.CreateDocument and shows it with Open. Import and Export act on the
 * VocabularyDatabaseForm that PickupVocDbForm finds as the active component, and they do nothing
 * when there is none. The two LoadFile overloads read a text file into a Desktop.FileInfo, either
 * from a given path or from a file picked in an open-file dialog.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Caldezo;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Runtime;
using Caldezo.Runtime.Semiotics;
using Caldezo.Vocabulary;
using Caldezo.Vocabulary.Library;
using Caldezo.Windows.Forms;
using Caldezo.Windows.Forms.Reflection;
using Caldezo.WorkWithFormsOfDatabases;
using Caldezo.Vocabulary.Desktop;
using Caldezo.Data;

namespace Caldezo.Vocabulary
{
	/// <summary>
	/// Summary description for AppUiService.
	/// </summary>
    public class AppUiService : UiServiceDescriptor
    {
        /// <summary>
        /// A static constructor runs once, before the first instance is created or any static
        /// member is used, so the registration comes before every call into this service.
        /// </summary>
        static AppUiService()
        {
            Caldezo.Runtime.Semiotics.KernelObjectKindId.Register();
        }

        public AppUiService()
        {
        }

        public override void ComponentActivated(object component)
        {
            // Enable and disable tools and menu commands.

            IPrimaryWindow pw = (IPrimaryWindow)Caldezo.Windows.Forms.Application.Instance.PrimaryWindow;

            // Commands are looked up by name on each activation, so these four names must match
            // the commands the primary window defines.
            IUiControl iImport = pw.GetCommand("Import");
            IUiControl iExport = pw.GetCommand("Export");
            IUiControl iExecute = pw.GetCommand("Test_Message");
            IUiControl iCreateWordsList = pw.GetCommand("CreateWordsList");

            // Only a VocabularyDatabaseForm enables the four commands; any other component,
            // including null when nothing is active, disables them.
            if (component is VocabularyDatabaseForm)
            {
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iImport, true);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iExport, true);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iExecute, true);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iCreateWordsList, true);
            }
            else if (component == null)
            {
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iImport, false);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iExport, false);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iExecute, false);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iCreateWordsList, false);
            }
            else
            {
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iImport, false);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iExport, false);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iExecute, false);
                Caldezo.Windows.Forms.Utilites.SetControlEnabledProperty(iCreateWordsList, false);
            }

            // The base handler runs only after the command states have been set.
            base.ComponentActivated (component);
        }

        /// <summary>
        /// Builds the form for a created or loaded domain context, connects it to the context's
        /// workspace in the output direction, and makes it an MDI child of the primary window
        /// before it is shown.
        /// </summary>
        private static VocabularyDatabaseForm Open(DomainContext c)
        {
            VocabularyDatabaseForm m = new VocabularyDatabaseForm();
            m.SetConnector(SerializeDirection.Output, new SurrogateComposite(c.Workspace));
            m.MdiParent = Caldezo.Windows.Forms.Application.Instance.PrimaryWindow;
            // The form reads the semiotic sector of the database (60001/60002) before any job uses it.
            m.PreOpen();
            m.Show();

            return m;
        }

        /// <summary>
        /// Message "New": a new dictionary database from the vocabulary template, shown in its form.
        /// </summary>
        private static void New()
        {
            Caldezo.Windows.Forms.Application app = Caldezo.Windows.Forms.Application.Instance;
            // The template ships beside the program.
            DomainContext c = CreateAndOpenDB.CreateDocument(app, "Caldezo.Vocabulary", Path.Combine(app.ApplicationDirectory, "Vocabulary.xvnn"));
            // CreateDocument returns null when its options dialog is not confirmed, so no form
            // opens in that case.
            if (c != null)
                Open(c);
        }

        /// <summary>
        /// Message "Import": the import dialog of the active dictionary.
        /// </summary>
        private void Import()
        {
            VocabularyDatabaseForm form = PickupVocDbForm();
            if (form != null)
                new ImportCSVForm(form).ShowDialog(form);
        }

        /// <summary>
        /// Message "Export": the export of the active dictionary.
        /// </summary>
        private void Export()
        {
            VocabularyDatabaseForm form = PickupVocDbForm();
            if (form != null)
                form.ExportCSVFiles();
        }

        private VocabularyDatabaseForm PickupVocDbForm()
        {
            // Each cast uses as, so a different application type, primary window type or active
            // component yields null instead of an exception; Import and Export then do nothing.
            Caldezo.Windows.Forms.Application App = DomainContext.Application as Caldezo.Windows.Forms.Application;
            if(App != null)
            {
                Caldezo.DesktopEngine.PrimaryWindowForm Pw = App.PrimaryWindow as Caldezo.DesktopEngine.PrimaryWindowForm;
                if(Pw != null)
                {
                    VocabularyDatabaseForm VDbForm = Pw.ActiveComponent as VocabularyDatabaseForm;
                    return VDbForm;
                }
            }

            return null;
        }
        public Caldezo.Vocabulary.Desktop.FileInfo LoadFile(string File)
        {
            string text = "";
            Caldezo.Vocabulary.Desktop.FileInfo reVal = null;
            try
            {
                // The whole file is read as windows-1251 text.
                FileStream fs = new FileStream(File,FileMode.Open,FileAccess.Read);
                StreamReader sr = new StreamReader(fs,Encoding.GetEncoding("windows-1251"));

                text = sr.ReadToEnd();

                sr.Close();
                fs.Close();
                // The name is the part after the last backslash, so "C:\data\words.csv" gives
                // "words.csv". With no backslash, LastIndexOf returns -1 and Substring(0) keeps
                // the whole string.
                int loc = File.LastIndexOf("\\");
                // The result is created only after the text is read, so any failure while opening
                // or reading goes to ProcessException and the method returns null.
                reVal = new Desktop.FileInfo();
                reVal.FileName = File.Substring(loc+1);
                reVal.FileText = text;
            }
            catch(Exception ex)
            {
                Caldezo.Windows.Forms.Application.Instance.ProcessException(ex, "");
            }

            return reVal;
        }
        public Caldezo.Vocabulary.Desktop.FileInfo LoadFile(string DefaultExt,string Filter)
        {
            Caldezo.Vocabulary.Desktop.FileInfo reVal = null;
            try
            {
                OpenFileDialog openDlg = new OpenFileDialog();
                openDlg.DefaultExt = DefaultExt;
                openDlg.Filter = Filter;

                // Cancelling leaves the result null. Read errors are already handled inside the
                // path overload, so this catch handles failures of the dialog itself, such as an
                // invalid Filter string.
                if(openDlg .ShowDialog() == DialogResult.OK)
                {
                    reVal = LoadFile(openDlg.FileName);
                }
            }
            catch(Exception ex)
            {
                Caldezo.Windows.Forms.Application.Instance.ProcessException(ex, "");
            }

            return reVal;
        }
    }
}
