/*
 * Writes three export files into the Export subfolder of AppPath from views of the domain context.
 * ZlAttributes.csv and ZlSpecifiers.csv hold semicolon-separated lines under a header, and
 * ZlStatements.ini holds sections of words grouped by prefix and ending model. Each method first
 * collects its lines in a SortedList, which orders the output by key, then writes them in
 * windows-1251 with FileMode.Create, replacing any earlier export. Any exception, including a
 * missing Export folder, is passed to ProcessException and ends that export without being
 * rethrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Caldezo.Runtime;
using Caldezo.Management;
using Caldezo.Integrator;
using Caldezo.Windows.Forms.Reflection;
using Caldezo.Windows.Forms;
using Caldezo.Vocabulary.Desktop;
using Caldezo;
using static Caldezo.Vocabulary.Concepts;
using Caldezo.Vocabulary;
using Caldezo.Data;

namespace Caldezo.Vocabulary.Desktop
{
	/// <summary>
	/// Summary description for ExportCSV.
	/// </summary>
	public partial class ExportCSV
	{
		private DomainContext m_DomainContext;
		/// <summary>
		/// Optional text source for word bases; when it is null, ExportZlStatements converts the
		/// word base component to a string instead.
		/// </summary>
		private HFacade m_WMaster; 

		public ExportCSV(DomainContext DomainContext, HFacade hfacade)
		{
			m_DomainContext = DomainContext;
			m_WMaster = hfacade;
		}
		public void ExportZlAttributes(string AppPath)
		{
			SortedList SortParadigms = new SortedList();

			try
			{
				using(Caldezo.Data.TableView tableAttributes = Caldezo.Management.Utilites.GetView(m_DomainContext,"ZlAttributes"))
				{
					for(int i=0;i<tableAttributes.Count;i++)
					{
						string val;
						var r = tableAttributes[i];
						string key = r["Name"].ToString();
						val = key + ";";
						val = val + r["DisplayName"].ToString() + ";";
						val = val + r["Description"].ToString();
						// The row index is appended to the key so that duplicate names do not make
						// SortedList.Add throw; rows named "Case" at indices 3 and 7 become "Case
						// 3" and "Case 7". Keys compare as strings, so "Case 10" sorts before
						// "Case 3".
						SortParadigms.Add(key+" "+i.ToString(),val);
					}
				}

				// export
				using(FileStream fs = new FileStream(Path.Combine(AppPath,"Export","ZlAttributes.csv"),FileMode.Create))
				{
					using(StreamWriter sr = new StreamWriter(fs,Encoding.GetEncoding("windows-1251")))
					{
						sr.WriteLine("Name;DisplayName;Description");
						for(int i=0;i<SortParadigms.Count;i++)
						{
							string s = Convert.ToString(SortParadigms.GetByIndex(i));
							sr.WriteLine(s);
						}
						sr.Flush();
						fs.Flush();
						sr.Close();
					}
					fs.Close();
				}

			}
			catch(Exception e)
			{
				Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
			}
		}
		public void ExportZlSpecifiers(string AppPath)
		{
			SortedList SortParadigms = new SortedList();
			string val;
			string DisplayNames;

			try
			{
				using(Caldezo.Data.TableView tableSpecifiers = Caldezo.Management.Utilites.GetView(m_DomainContext,"ZlSpecifiers"))
				{
					for(int i=0;i<tableSpecifiers.Count;i++)
					{
						var r = tableSpecifiers[i];
						string Name = r["Name"].ToString();
						string Description = r["Description"].ToString();
						var ZlAttributes = (VectorView)r["ZlAttributes"];
						string AttributesName = "";
						DisplayNames = "";
						int j;
						// Attribute names and display names are each joined with ", ", and the
						// trailing separator is cut off below; an empty attribute vector leaves
						// both strings empty.
						for (j = 0; j < ZlAttributes.Count; j++)
						{
							AttributesName = AttributesName + ZlAttributes[j]["Name"].ToString() + ", ";
							DisplayNames = DisplayNames + ZlAttributes[j]["DisplayName"].ToString() + ", ";
						}
						if (AttributesName.Length >= 2)
							AttributesName = AttributesName.Substring(0, AttributesName.Length - 2);
						if (DisplayNames.Length >= 2)
							DisplayNames = DisplayNames.Substring(0, DisplayNames.Length - 2);
						// The display names are placed before the description. Attributes "Gen"
						// and "Num" with display names "Gender" and "Number" and the description
						// "noun" give the line "N1;Gen, Num;Gender, Number|noun" for a specifier
						// named N1.
						if (Description != "")
							Description = DisplayNames + "|" + Description;
						else
							Description = DisplayNames;

						val = Name + ";";
						val = val + AttributesName + ";";
						val = val + Description;

						// The same index suffix as in ExportZlAttributes keeps duplicate names
						// apart.
						SortParadigms.Add(Name + " " + i.ToString(), val);
					}
				}

				// export
				using(FileStream fs = new FileStream(Path.Combine(AppPath,"Export","ZlSpecifiers.csv"),FileMode.Create))
				{
					using(StreamWriter sr = new StreamWriter(fs,Encoding.GetEncoding("windows-1251")))
					{
						sr.WriteLine("Name;Attributes;Description");
						for(int i=0;i<SortParadigms.Count;i++)
						{
							string s = Convert.ToString(SortParadigms.GetByIndex(i));
							sr.WriteLine(s);
						}
						sr.Flush();
						fs.Flush();
						sr.Close();
					}
					fs.Close();
				}
			}
			catch(Exception e)
			{
				Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
			}
		}
		/// <summary>
		/// Groups every statement by its prefix and ending models and writes one section per group,
		/// with that group's words sorted under the header. IsAddFlexias chooses between the bare
		/// word base and the word base wrapped in the models' specifier texts.
		/// </summary>
		public void ExportZlStatements(string AppPath,bool IsAddFlexias)
		{
			SortedList SortParadigms = new SortedList();
			ObjectHandle PrefixModelSpecifierHandle;
			ObjectHandle EndingModelSpecifierHandle;
			ObjectHandle PrimarySpecifierHandle;
			ObjectHandle WordBaseHandle;

			try
			{
				string val;

				string PrefixModelSpecifierName;
				string EndingModelSpecifierName;
				string PrefixModelSpecifier;
				string EndingModelSpecifier;
				string WordBase;

				// The four attribute handles are resolved by name once, before the loop, and
				// reused for every statement.
				PrefixModelSpecifierHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext,"Attributes","Name",KnownNames.PrefixModel);
				EndingModelSpecifierHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext,"Attributes","Name",KnownNames.EndingModel);
				PrimarySpecifierHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext,"Attributes","Name","PrimarySpecifier");
				WordBaseHandle = Caldezo.Management.Utilites.ResolveHandle(m_DomainContext,"Attributes","Name","WordBase");

				using(Caldezo.Data.TableView tableStatements = Caldezo.Management.Utilites.GetView(m_DomainContext,"ZlStatements"))
				{
					for(int i = 0; i < tableStatements.Count; i++)
					{
						ComponentItemView r = tableStatements[i];
						using(IComposite currentStObj = r.GetComposite())
						{
							PrefixModelSpecifier = "";
							EndingModelSpecifier = "";
							WordBase = "";
							PrefixModelSpecifierName = "";
							EndingModelSpecifierName = "";

							// A statement without a prefix model gives a null connector, which
							// leaves both the model name and its specifier text empty.
							using(IComposite PrefixModelSpecifierNameCT = ((IContainer)currentStObj).AttachConnector(PrefixModelSpecifierHandle))
							{
								if (PrefixModelSpecifierNameCT != null)
								{ 
									ZlTransform PrefixModelSpecifierNameObj = 
										(ZlTransform)PrefixModelSpecifierNameCT.Component;
							
									PrefixModelSpecifierName = PrefixModelSpecifierNameObj.GetAttributeVal("Name").ToString();

									// The model's PrimarySpecifier attribute yields another
									// handle, and the value under that handle on the same model is
									// the text used as the prefix.
									ObjectHandle primarySpecifier = (ObjectHandle)Integrator.Utilites.ObtainComponent(
										PrefixModelSpecifierNameCT as IContainer,PrimarySpecifierHandle);
								
									PrefixModelSpecifier = Convert.ToString(Integrator.Utilites.ObtainComponent(
										PrefixModelSpecifierNameCT as IContainer,primarySpecifier));
								
								}
							}

							using(IComposite EndingModelSpecifierNameCT = ((IContainer)currentStObj).AttachConnector(EndingModelSpecifierHandle))
							{
								if (EndingModelSpecifierNameCT != null)
								{
									ZlTransform EndingModelSpecifierNameObj = 
										(ZlTransform)EndingModelSpecifierNameCT.Component;
							
									EndingModelSpecifierName = EndingModelSpecifierNameObj.GetAttributeVal("Name").ToString();

									ObjectHandle primarySpecifier = (ObjectHandle)Integrator.Utilites.ObtainComponent(
										EndingModelSpecifierNameCT as IContainer,PrimarySpecifierHandle);
								
									EndingModelSpecifier = Convert.ToString(Integrator.Utilites.ObtainComponent(
										EndingModelSpecifierNameCT as IContainer,primarySpecifier));
								}
							}

							using(IComposite WordBaseCT = ((IContainer)currentStObj).AttachConnector(WordBaseHandle))
							{
								if(m_WMaster != null)
									WordBase = Utilites.FilterNodeText(m_WMaster.ObtainText(WordBaseCT));
								else
									WordBase = Convert.ToString(WordBaseCT.Component);
							}

							ArrayList AR=null;
							// The section key joins the two model names, for example "P1;E12", or
							// ";E12" when there is no prefix model; statements that share both
							// models share one list.
							val=PrefixModelSpecifierName+";"+EndingModelSpecifierName;
							if(!SortParadigms.ContainsKey(val))
							{
								AR = new ArrayList();
								SortParadigms.Add(val,AR);
							}
							else
							{
								AR = (ArrayList)SortParadigms[val];
							}
							if(AR != null)
								if(IsAddFlexias)
								{
									// With IsAddFlexias the full form is written, so prefix "un",
									// base "do" and ending "ing" give "undoing"; otherwise only
									// the base is written.
									AR.Add(PrefixModelSpecifier+WordBase+EndingModelSpecifier);
								}
								else
								{
									AR.Add(WordBase);
								}
						}
					}
				}

				// export
				using(FileStream fs = new FileStream(Path.Combine(AppPath,"Export","ZlStatements.ini"),FileMode.Create))
				{
					using(StreamWriter sr = new StreamWriter(fs,Encoding.GetEncoding("windows-1251")))
					{
						foreach(DictionaryEntry oEntry in SortParadigms)
						{
							sr.WriteLine("["+oEntry.Key.ToString()+"]");
							ArrayList ar=(ArrayList)oEntry.Value;
							// Each list is sorted in place just before it is written, and the
							// sections follow the SortedList key order.
							ar.Sort();
							for(int k=0;k<ar.Count;k++)
								sr.WriteLine(ar[k].ToString());
						}
						sr.Flush();
						sr.Close();
					}
					fs.Close();
				}
			}
			catch(Exception e)
			{
				Caldezo.Windows.Forms.Application.Instance.ProcessException(e, "");
			}
		}

	}
}
