/*
 * Static helpers for the vocabulary desktop code: they attach parsed text to a semiotics object,
 * copy a typed view into a DataTable, write edited table rows back into a TableView, and normalize
 * node text. UpdateViewFromTable needs a table whose columns are named after the view's properties
 * and that has an ObjectHandle column. TableFromView builds such a table when the view exposes a
 * property by that name. Both table methods finish with AcceptChanges, so the table holds no
 * pending row changes afterwards.
 */
using System;
using System.Data;
using System.ComponentModel;

using Caldezo;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Runtime;
using Caldezo.Management;
using Caldezo.Vocabulary;

namespace Caldezo.Vocabulary.Desktop
{
	/// <summary>
	/// Summary description for Utilites.
	/// </summary>
	public class Utilites
	{
		/// <summary>
		/// Private so the class, which has only static members, is never instantiated.
		/// </summary>
		private Utilites()
		{
		}

        /// <summary>
        /// Takes <paramref name="text"/> as word and attaches the word to <paramref name="wmaster"/>.
        /// </summary>
        /// <param name="wmaster"></param>
        /// <param name="text"></param>
        /// <returns>Object identifier of a word.</returns>
		public static IComposite AttachString(ISemiotics wmaster, string text, bool readOnly)
		{
			// Only the first handle the parse returns is attached, and any further ones are
			// ignored.
			ObjectHandle[] mwords = wmaster.ParseToken(text, readOnly);

			if (mwords != null && mwords.Length > 0)
				return wmaster.AttachConnector(mwords[0]);

			// Null means the parse produced no handle, so nothing was attached.
			return null;
		}

        /// <summary>
        /// Takes <paramref name="text"/> occurred in quotation marks as a word and attaches it to <paramref name="wmaster"/>.
        /// </summary>
        /// <param name="wmaster"></param>
        /// <param name="text"></param>
        /// <returns>Object identifier of a word.</returns>
        public static IComposite AttachStringQuoted(ISemiotics wmaster, string text, bool readOnly)
        {
            // Apart from wrapping the text in double quotes before parsing, this works the same as
            // AttachString.
            string quoted_text = "\"" + text + "\"";
            ObjectHandle[] mwords = wmaster.ParseToken(quoted_text, readOnly);

            if (mwords != null && mwords.Length > 0)
                return wmaster.AttachConnector(mwords[0]);

            return null;
        }

        public static DataTable TableFromView(ITypedList view)
        {
            DataTable table = new DataTable();
            // The view must also be an IBindingList, because rows are read only through list.
            IBindingList list = view as IBindingList;

            // Passing null asks for the properties of the list items themselves rather than of a
            // nested list.
            PropertyDescriptorCollection properties = view.GetItemProperties(null);

            //fill out schema
            for (int i = 0; i < properties.Count; i++)
            {
                PropertyDescriptor property = properties[i];
                // Each column takes the property's name and type, so values copy into it without
                // conversion.
                DataColumn column = new DataColumn(property.Name, property.PropertyType);
                table.Columns.Add(column);
            }

            //fill out data
            for (int i = 0; i < list.Count; i++)
            {
                object item = list[i];
                DataRow row = table.NewRow();
                for (int j = 0; j < properties.Count; j++)
                {
                    PropertyDescriptor property = properties[j];
                    row[property.Name] = property.GetValue(item);
                }
                table.Rows.Add(row);
            }
            // Added rows become Unchanged, so later edits to the table show up as Modified rows.
            table.AcceptChanges();

            return table;
        }

        public static void UpdateViewFromTable(TableView view, DataTable table)
        {
            PropertyDescriptorCollection properties = 
                view.GetItemProperties(null);

            for (int j = 0; j < table.Rows.Count; j++)
            {
                DataRow row = table.Rows[j];

                // Each row must hold an ObjectHandle in a column named "ObjectHandle", or this
                // cast throws.
                ObjectHandle handle = (ObjectHandle)row["ObjectHandle"];
                ComponentItemView item_view = view.CreateItemViewByObjectHandle(handle);

                for (int i = 0; i < properties.Count; i++)
                {
                    PropertyDescriptor property = properties[i];
                    // Handle-typed properties are skipped, so a row's identity is read but never
                    // written back.
                    if (property.PropertyType != typeof(ObjectHandle))
                    {
                        property.SetValue(item_view, row[property.Name]);
                    }
                }
            }

            // The table's edits are now treated as committed, and its row states reset to
            // Unchanged.
            table.AcceptChanges();
        }

        // Filters out white spaces and brackets
        public static string FilterNodeText(string path)
        {
            // Line breaks are removed first, so text split across lines is joined before the
            // bracket scan.
            string res = path.Replace("\r", "").Replace("\n", "");

            char[] txt = res.ToCharArray();

            res = "";

            // The loop reads txt[i + 1] after a '(', so a '(' that ends the text is dropped first.
            for (int i = 0; i < txt.Length; i++)
            {
                // A '(' followed by a space is kept, and a '(' followed by another '(' is dropped.
                // Otherwise the next character is appended and the scan resumes three characters
                // past the '('.
                if (txt[i] == '(')
                {
                    if (i + 1 == txt.Length)
                        break;
                    if ((txt[i + 1] != ' ') && (txt[i + 1] != '('))
                    {
                        res += txt[i + 1];
                        i += 2;
                    }
                    else
                    {
                        if (txt[i + 1] == ' ')
                        {
                            res += txt[i];
                            continue;
                        }
                    }
                }
                else
                {
                    res += txt[i];
                }
            }

            // Spaces go last, so a kept '(' loses its space: "a( b" becomes "a(b".
            res = res.Replace(" ", "");

            return res;
        }
	}
}
