using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Caldezo.Tests.Desktop
{
	/// <summary>
	/// Answers the modal dialogs that the shell opens, in order, from a timer that ticks inside
	/// their modal loops; records the caption of each dialog it answered.
	/// </summary>
	internal sealed class DialogAnswers : System.IDisposable
	{
		private readonly Timer m_Timer = new Timer();
		private readonly Queue<Action<Form>> m_Answers;
		private Form m_Last;
		public readonly List<string> Captions = new List<string>();
		/// <summary>
		/// Error reports (with their message) and the dialogs met when no answer was left: closed with Cancel.
		/// </summary>
		public readonly List<string> Unexpected = new List<string>();

		public DialogAnswers(params Action<Form>[] answers)
		{
			m_Answers = new Queue<Action<Form>>(answers);
			m_Timer.Interval = 100;
			m_Timer.Tick += Tick;
			m_Timer.Start();
		}

		private void Tick(object sender, EventArgs e)
		{
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				if (!form.Modal || form == m_Last || !form.Visible) continue;
				m_Last = form;
				try
				{
					if (!(form is Caldezo.Windows.Forms.ErrorReport) && m_Answers.Count > 0)
					{
						Captions.Add(form.Text);
						m_Answers.Dequeue()(form);
						return;
					}
				}
				catch (Exception)
				{
				}
				Caldezo.Windows.Forms.ErrorReport report = form as Caldezo.Windows.Forms.ErrorReport;
				Unexpected.Add(form.Text + (report == null ? "" : ": " + report.Message));
				form.DialogResult = DialogResult.Cancel;
				return;
			}
		}

		public static Action<Form> Click(string text)
		{
			return form => FindButton(form, text).PerformClick();
		}

		/// <summary>
		/// Fills the file name of an open dialog, picks the filter entry that starts with the
		/// given text (if any), and opens.
		/// </summary>
		public static Action<Form> OpenFile(string fileName, string filter)
		{
			return form =>
			{
				foreach (Control c in All(form))
				{
					ComboBox combo = c as ComboBox;
					if (combo == null || c.GetType().Name == "DirComboBox") continue;
					if (combo.DropDownStyle == ComboBoxStyle.DropDown)
						combo.Text = fileName;
					else if (filter != null)
						for (int i = 0; i < combo.Items.Count; i++)
							if (combo.Items[i].ToString().StartsWith(filter)) combo.SelectedIndex = i;
				}
				FindButton(form, "Open").PerformClick();
			};
		}

		/// <summary>
		/// Names the file of a new database in the CreateDatabase dialog and confirms.
		/// </summary>
		public static Action<Form> NewDatabase(string fileName)
		{
			return form =>
			{
				((Caldezo.Windows.Forms.CreateDatabase)form).ClusterFileName = fileName;
				FindButton(form, "OK").PerformClick();
			};
		}

		public static Button FindButton(Control form, string text)
		{
			foreach (Control c in All(form))
				if (c is Button && c.Text.Replace("&", "") == text) return (Button)c;
			throw new InvalidOperationException("no button " + text + " in " + form.Text);
		}

		public static IEnumerable<Control> All(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control d in All(c)) yield return d;
			}
		}

		public void Dispose()
		{
			m_Timer.Stop();
			m_Timer.Dispose();
		}
	}
}
