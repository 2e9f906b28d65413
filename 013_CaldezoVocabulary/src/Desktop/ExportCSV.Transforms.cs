/*
 * Builds every transform's rows in memory, keyed in a SortedList, then writes the file in
 * windows-1251 only after all of them are built. The handles of the prefix type and of the two
 * attributes are resolved once, before the loop. Any exception, from lookup or file writing alike,
 * goes to the application's exception handler and does not leave the method.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Caldezo;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Vocabulary;
using static Caldezo.Vocabulary.Concepts;

namespace Caldezo.Vocabulary.Desktop
{
	public partial class ExportCSV
	{
		/// <summary>
		/// Writes Export\ZlTransforms.csv as "Name;Type;Wordform;Specifier;Flexia", the form the import
		/// reads: one row per specifier, the primary specifier first with the transform's type (1 for an
		/// ending transform, 2 for a prefix one), the others with type 0. Transforms are sorted by name.
		/// </summary>
		public void ExportZlTransforms(string AppPath)
		{
			// Keys are the name plus the row index, so transforms with equal names do not collide
			// in Add; they compare as strings, so "abc 10" sorts before "abc 2".
			SortedList SortParadigms = new SortedList();

			try
			{
				ObjectHandle hPrefixType = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Types", "Name", "ZlPrefixTransform");
				ObjectHandle hPrimarySpecifier = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", "PrimarySpecifier");
				ObjectHandle hWordBase = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext, "Attributes", "Name", "WordBase");

				using (TableView tableTransforms = Caldezo.Management.Utilites.GetView(m_DomainContext, "ZlTransforms"))
				{
					for (int i = 0; i < tableTransforms.Count; i++)
					{
						using (IComposite transform = tableTransforms[i].GetComposite())
						{
							ZlTransform zt = (ZlTransform)transform.Component;
							string name = zt.ToString();
							// Any type other than ZlPrefixTransform is treated as an ending
							// transform.
							bool isPrefix = transform.TypeIdHandle == hPrefixType;
							string wordBase = Convert.ToString(zt.GetAttributeComponent(hWordBase));
							object primary = zt.GetAttributeComponent(hPrimarySpecifier);

							// A copy, so the reordering below leaves the transform's own list
							// untouched.
							ArrayList specifiers = new ArrayList(zt.GetSpecifierHandlesList());
							// the primary specifier leads: the import takes the first row's specifier for it
							if (primary != null && specifiers.Contains(primary))
							{
								specifiers.Remove(primary);
								specifiers.Insert(0, primary);
							}

							StringBuilder rows = new StringBuilder();
							for (int j = 0; j < specifiers.Count; j++)
							{
								ObjectHandle hSpecifier = (ObjectHandle)specifiers[j];
								string specifier;
								using (IComposite spec = m_DomainContext.AttachConnector(hSpecifier))
									specifier = Convert.ToString(Caldezo.Integrator.Utilites.ObtainComponent((IContainer)spec, Caldezo.Specialized.Concepts.NameAttribute));
								// The flexia is the transform's attribute value stored under the
								// specifier's handle.
								string flexia = Convert.ToString(zt.GetAttributeComponent(hSpecifier));
								// Only row 0 carries the mode, and only when it holds the primary
								// specifier; later rows get "0".
								string type = j > 0 ? "0" : (isPrefix ? KnownValues.PrefixMode : KnownValues.EndingMode);
								// A prefix flexia leads and an ending follows: base "do" with "un"
								// gives "undo", base "walk" with "ed" gives "walked".
								string wordform = isPrefix ? flexia + wordBase : wordBase + flexia;
								rows.Append(name + ";" + type + ";" + wordform + ";" + specifier + ";" + flexia + System.Environment.NewLine);
							}
							SortParadigms.Add(name + " " + i.ToString(), rows.ToString());
						}
					}
				}

				// FileMode.Create replaces an existing file; a missing Export folder throws and
				// ends in the catch below.
				using (FileStream fs = new FileStream(Path.Combine(AppPath, "Export", "ZlTransforms.csv"), FileMode.Create))
				using (StreamWriter sr = new StreamWriter(fs, Encoding.GetEncoding("windows-1251")))
				{
					sr.WriteLine("Name;Type;Wordform;Specifier;Flexia");
					for (int i = 0; i < SortParadigms.Count; i++)
						sr.Write(Convert.ToString(SortParadigms.GetByIndex(i)));
				}
			}
			catch (Exception e)
			{
				// The error is reported with an empty text, and the method then returns normally.
				Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
			}
		}
	}
}
