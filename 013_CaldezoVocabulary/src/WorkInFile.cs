/*
 * Reads whole text files, picked by path or through an open-file dialog. LoadFile(path) decodes
 * the file as Windows-1251 and returns a FileInfo holding the text and the name after the last
 * backslash. The dialog overload calls it, and LoadINI builds on that, splitting the text into
 * lines grouped under bracketed headers. Failures go to the application's ProcessException, and
 * the methods then return null or whatever table was built. LoadFileText stands apart, with its
 * own dialog and the default encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Text.RegularExpressions;
using Caldezo.Windows.Forms;
using FileInfo = Caldezo.Vocabulary.Desktop.FileInfo;

namespace Caldezo.Vocabulary
{
	public class WorkInFile
	{
		public WorkInFile()
		{
		}

		/// <summary>
		/// Returns null if opening or reading throws. With no backslash in the path, p is -1 and
		/// FileName is the whole path.
		/// </summary>
		public static FileInfo LoadFile(string File)
		{
			FileStream fs;
			StreamReader sr;
			string FileText = "";
			FileInfo fInfo = null;
			try
			{
				fs = new FileStream(File, FileMode.Open, FileAccess.Read);
				sr = new StreamReader(fs, Encoding.GetEncoding("windows-1251"));
				FileText = sr.ReadToEnd();
				sr.Close();
				fs.Close();
				
				int p = File.LastIndexOf(@"\");
				fInfo = new FileInfo();
				fInfo.FileName = File.Substring(p+1);
				fInfo.FileText = FileText;
			}
			catch(Exception e)
			{
				Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
			}
			return fInfo;
		}

		public static FileInfo LoadFile(string DefaultExt, string Filter)
		{
			FileInfo fInfo = null;
			try
			{
				OpenFileDialog dlg = new OpenFileDialog();
				dlg.DefaultExt = DefaultExt;
				dlg.Filter = Filter;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					fInfo = LoadFile(dlg.FileName);
				}
			}
			catch(Exception e)
			{
				Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
			}
			return fInfo;
		}

		/// <summary>
		/// Keys are full header lines with the brackets kept, such as "[Main]", and each maps to an
		/// ArrayList of the lines that follow, blank ones included. A repeated header reuses its
		/// list, which merges the sections, and a cancelled dialog yields an empty table.
		/// </summary>
		public static Hashtable LoadINI(string DefaultExt, string Filter)
		{
			char c_ln = Convert.ToChar(13);
			char c_rn = Convert.ToChar(10);
			Regex regex = new Regex(@"^\[.*\]$");

			Hashtable ht = new Hashtable();
			ArrayList al;
			string key = "";

			try
			{
				FileInfo fInfo = LoadFile(DefaultExt, Filter);
				if (fInfo!=null)
				{
					for(int i=0; i<fInfo.FileText.Length; i++)
					{
						// Lines end at CR, and LF is used only when no CR remains; the last line
						// may have no end. For CRLF, i = j+1 plus the loop's i++ skips the LF.
						int j = fInfo.FileText.IndexOf(c_ln, i);
						if (j==-1)
						{
							j = fInfo.FileText.IndexOf(c_rn, i);
							if (j==-1)
								j = fInfo.FileText.Length;
						}
						if (j!=-1)
						{
							string s = fInfo.FileText.Substring(i, j-i);
							i = (j+1<fInfo.FileText.Length && fInfo.FileText[j]==c_ln && fInfo.FileText[j+1]==c_rn) ? j+1 : j;

							Match m = regex.Match(s);
							if (m.Success)
							{
								key = s;
								if (!ht.ContainsKey(key))
								{
									al = new ArrayList();
									ht.Add(key, al);
								}
							}
							else
							{
								// Lines above the first header belong to no section.
								al = (ArrayList)ht[key];
								if (al!=null)
									al.Add(s);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
			}
			return ht;
		}

		/// <summary>
		/// Returns null on cancel; with no catch, read errors reach the caller.
		/// </summary>
		public static string LoadFileText(string DefaultExt, string Filter)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = DefaultExt;
			dlg.Filter = Filter;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				using(FileStream fs = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read))
				{
					using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default))
					{
						return sr.ReadToEnd();
					}
				}
			}

			return null;
		}
	}
}
