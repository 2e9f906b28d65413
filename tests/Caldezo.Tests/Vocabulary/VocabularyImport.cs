/*
 * Writes dictionary rows straight into a context, in the same steps the CSV import takes. Texts
 * are attached as quoted strings through m_WMaster and engaged under attributes that are looked up
 * by name in the Attributes table. After each new row, the name lookups are refreshed so that
 * later steps can resolve it. The calls must come in order: attributes before the specifiers that
 * use them, specifiers before transforms, and transforms before the statements that name them.
 */
using System;
using Caldezo;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Vocabulary;
using Utilites = Caldezo.Management.Utilites;
using Texts = Caldezo.Vocabulary.Desktop.Utilites;

namespace Caldezo.Tests.Vocabulary
{
	/// <summary>
	/// The steps of the vocabulary's CSV import (ImportCSV), one row at a time.
	/// </summary>
	class VocabularyImport
	{
		readonly DomainContext m_Context;
		readonly ISemiotics m_WMaster;

		public VocabularyImport(DomainContext context, ISemiotics wmaster)
		{
			m_Context = context;
			m_WMaster = wmaster;
		}

		ObjectHandle Attr(string name)
		{
			// Specifiers are added to the Attributes table too, so a specifier name such as NSg
			// resolves here as an attribute.
			return Utilites.ResolveHandle(m_Context, "Attributes", "Name", name);
		}

		void EngageText(IComposite item, string attribute, string text)
		{
			// The text is attached as a quoted string, engaged under the named attribute and then
			// released.
			using (IComposite cpt = Texts.AttachStringQuoted(m_WMaster, text, false))
				((IContainer)item).EngageConnector(Attr(attribute), cpt);
		}

		public void Attribute(string name, string displayName, string description)
		{
			using (TableView view = Utilites.GetView(m_Context, "ZlAttributes"))
			{
				ComponentItemView item = view.AddNew();
				using (IComposite cis = item.GetComposite())
				{
					item["Name"] = name;
					EngageText(cis, "DisplayName", displayName);
					EngageText(cis, "Description", description);
				}
				// Refreshes the name lookup so that a later Specifier call can resolve this
				// attribute by name.
				Utilites.RefreshHandle(m_Context, "ZlAttributes", "Name", item.ObjectHandle);
			}
		}

		public void Specifier(string name, string attribute)
		{
			using (TableView view = Utilites.GetView(m_Context, "ZlSpecifiers"))
			{
				ComponentItemView item = view.AddNew();
				using (IComposite cis = item.GetComposite())
				{
					((AttributeDescriptor)cis.Component).AttributeTypeIdHandle = new ObjectHandle(1010);
					item["Name"] = name;
					((ZlSpecifier)cis.Component).AddChildrenNode("ZlAttributes", Utilites.ResolveHandle(m_Context, "ZlAttributes", "Name", attribute));
					Utilites.RefreshHandle(m_Context, "ZlSpecifiers", "Name", item.ObjectHandle);
					// Engages the specifier into the Attributes table and refreshes its names;
					// this is what lets Attr resolve it in Transform.
					using (TableView attributes = Utilites.GetView(m_Context, "Attributes"))
						attributes.EngageConnector(item.ObjectHandle, cis);
					Utilites.RefreshHandle(m_Context, "Attributes", "Name", item.ObjectHandle);
				}
			}
		}

		/// <summary>
		/// pairs: specifier and flexia; the first pair is the primary specifier. An ending transform
		/// makes the statement of its example base, a prefix transform links its flexias back to itself.
		/// </summary>
		public void Transform(bool prefix, string name, string wordBase, params string[][] pairs)
		{
			ObjectHandle type = Utilites.ResolveHandle(m_Context, "Types", "Name", prefix ? "ZlPrefixTransform" : "ZlEndingTransform");
			using (TableView view = Utilites.GetView(m_Context, "ZlTransforms"))
			{
				// The new row gets a fresh handle from the context's sequence and the transform
				// type chosen above.
				ComponentItemView item = view.AddNew(m_Context.NextSequence(), type);
				using (IComposite cis = item.GetComposite())
				{
					Caldezo.Integrator.Utilites.UpdateComponent((IContainer)cis, Caldezo.Specialized.Concepts.NameAttribute, name);
					// The primary specifier is taken from the first pair, so pairs must not be
					// empty.
					Caldezo.Integrator.Utilites.UpdateComponent((IContainer)cis, Attr("PrimarySpecifier"), Attr(pairs[0][0]));
					foreach (string[] pair in pairs)
						using (IComposite cpt = Texts.AttachStringQuoted(m_WMaster, pair[1], false))
						{
							((IContainer)cis).EngageConnector(Attr(pair[0]), cpt);
							// Each flexia text is engaged under its specifier; for a prefix
							// transform, the text also points back to the transform.
							if (prefix)
								((IContainer)cpt).EngageConnector(cis.PlasmaHandle, cis);
						}
					EngageText(cis, "WordBase", wordBase);
				}
				Utilites.RefreshHandles(m_Context, "ZlTransforms", "Name");
			}
			// An ending transform also stores its example base as a statement of itself, so
			// Transform(false, "N1", "cat", ...) adds the statement cat of N1.
			if (!prefix)
				Statement(wordBase, null, name);
		}

		IComposite Model(string name)
		{
			// A null name gives a null composite, and the using statements in Statement then skip
			// disposing it.
			return name == null ? null : m_Context.AttachConnector(Utilites.ResolveHandle(m_Context, "ZlTransforms", "Name", name));
		}

		public void Statement(string wordBase, string prefixTransform, string endingTransform)
		{
			ZlStatement.DomainProperties props = ZlStatement.GetProperties(m_Context);
			using (IComposite prefix = Model(prefixTransform))
			using (IComposite ending = Model(endingTransform))
			using (TableView view = Utilites.GetView(m_Context, "ZlStatements"))
			{
				ComponentItemView item = view.AddNew();
				using (IComposite cis = item.GetComposite())
				{
					using (IComposite text = Texts.AttachStringQuoted(m_WMaster, wordBase, false))
					{
						((IContainer)cis).EngageConnector(props.WordBaseHandle, text);
						((IContainer)text).EngageConnector(cis.PlasmaHandle, cis);
					}
					// Model links are made only for the transforms that are given, so a statement
					// may have neither.
					if (prefix != null)
						((IContainer)cis).EngageConnector(props.PrefixModelHandle, prefix);
					if (ending != null)
						((IContainer)cis).EngageConnector(props.EndingModelHandle, ending);
				}
			}
		}
	}
}
