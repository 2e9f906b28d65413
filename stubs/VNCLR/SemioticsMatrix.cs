// Stand-in for the native kernel library VNCLR (namespace VNPI): the semiotic facades' symbol trie (HFacade "M2" matrix, LFacade "M1" fringe) over the managed store.
using System;
using System.Collections.Generic;
using System.Text;
using Caldezo;

namespace VNPI
{
	/// <summary>
	/// The texts of one semiotic sector in a symbol trie. The sector is a kernel object whose children are
	/// its text objects, keyed by their own handle; a text object keeps its text as its value (and as its
	/// component) and the back-links of its users in its map. The trie is built from them on revive.
	/// A stroke stands for the text read so far from the root; its lines are the places on it where a
	/// text of the sector (or the start of one) begins.
	/// </summary>
	internal class SemioticMatrix
	{
		class Symbol
		{
			internal Dictionary<char, Symbol> Next = new Dictionary<char, Symbol>();
			internal int Text;
		}

		KernelObject m_Sector;
		int m_TextKind;
		Symbol m_Root = new Symbol();
		Dictionary<int, string> m_Texts = new Dictionary<int, string>();
		// strokes: handle -(i+1) is the text m_Strokes[i]
		List<string> m_Strokes = new List<string>();
		Dictionary<string, int> m_StrokeIds = new Dictionary<string, int>();
		// the M1 fringe: the symbol reached from the root, null once a walk has left the trie
		Symbol m_Fringe;

		internal SemioticMatrix(KernelObject sector, int textKind)
		{
			m_Sector = sector;
			m_TextKind = textKind;
			m_Fringe = m_Root;
			foreach (int h in sector.Map.Values)
			{
				KernelObject text = sector.m_Ground.Get(h);
				if (text == null || !(text.Value is string)) continue;
				// the component is transient in the store: a revived text shows its text again
				if (text.Component == null) text.Component = text.Value;
				Insert((string)text.Value).Text = text.Handle;
				m_Texts[text.Handle] = (string)text.Value;
			}
		}

		internal static KernelObject CreateSector(KernelObject domainSector, int plasma, int kind)
		{
			return domainSector.Newobj(plasma, kind);
		}

		Symbol Insert(string text)
		{
			Symbol s = m_Root;
			foreach (char ch in text)
			{
				Symbol next;
				if (!s.Next.TryGetValue(ch, out next)) { next = new Symbol(); s.Next[ch] = next; }
				s = next;
			}
			return s;
		}

		Symbol Find(string text, int start)
		{
			Symbol s = m_Root;
			for (int i = start; i < text.Length && s != null; i++)
				if (!s.Next.TryGetValue(text[i], out s)) s = null;
			return s;
		}

		/// <summary>
		/// The text object of the text; made (with its symbols) unless readOnly. Empty when there is none.
		/// A text in quotation marks is the word between them.
		/// </summary>
		internal int[] ParseToken(string text, bool readOnly)
		{
			if (text == null) return new int[0];
			if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"') text = text.Substring(1, text.Length - 2);
			Symbol s = readOnly ? Find(text, 0) : Insert(text);
			if (s == null) return new int[0];
			if (s.Text == 0 && !readOnly)
			{
				KernelObject o = m_Sector.m_Ground.Allocate(m_TextKind);
				o.Plasma = o.Handle;
				o.Value = text;
				o.Component = text;
				m_Sector.SetMap(o.Handle, o);
				s.Text = o.Handle;
				m_Texts[o.Handle] = text;
			}
			return s.Text == 0 ? new int[0] : new int[] { s.Text };
		}

		internal string TextOf(int handle)
		{
			string text;
			return m_Texts.TryGetValue(handle, out text) ? text : null;
		}

		#region M2: strokes and lines

		int Stroke(string text)
		{
			int id;
			if (!m_StrokeIds.TryGetValue(text, out id))
			{
				m_Strokes.Add(text);
				id = -m_Strokes.Count;
				m_StrokeIds[text] = id;
			}
			return id;
		}

		string StrokeText(int stroke)
		{
			int i = -stroke - 1;
			return i >= 0 && i < m_Strokes.Count ? m_Strokes[i] : null;
		}

		internal int StrokeRoot()
		{
			return Stroke(string.Empty);
		}

		/// <summary>
		/// The stroke one character on, or 0 when no text of the sector runs through that character.
		/// Unless readOnly, the text read so far becomes a path of the trie.
		/// </summary>
		internal int StrokeNode(char ch, int prev, bool readOnly)
		{
			string text = StrokeText(prev);
			if (text == null) return 0;
			text = text + ch;
			if (!readOnly) Insert(text);
			for (int start = 0; start < text.Length; start++)
				if (Find(text, start) != null) return Stroke(text);
			return 0;
		}

		/// <summary>
		/// The strokes on the way to this one, root first and this one last, from which the text up to
		/// this stroke is a text of the sector or the start of one.
		/// </summary>
		internal int[] SelectLine(int node)
		{
			string text = StrokeText(node);
			List<int> lines = new List<int>();
			if (text == null) return lines.ToArray();
			for (int start = 0; start <= text.Length; start++)
				if (Find(text, start) != null) lines.Add(Stroke(text.Substring(0, start)));
			return lines.ToArray();
		}

		string Span(int node, int line)
		{
			string text = StrokeText(node), from = StrokeText(line);
			if (text == null || from == null || !text.StartsWith(from, StringComparison.Ordinal)) return null;
			return text.Substring(from.Length);
		}

		/// <summary>
		/// The text objects whose text runs from the line to the stroke.
		/// </summary>
		internal int[] SelectWave(int node, int line)
		{
			string span = Span(node, line);
			Symbol s = span == null ? null : Find(span, 0);
			return s == null || s.Text == 0 ? new int[0] : new int[] { s.Text };
		}

		internal string ObtainPath(int node, int line)
		{
			return Track(Span(node, line));
		}

		/// <summary>
		/// A text as the kernel restores it: each symbol in brackets, "cat" as "(c)(a)(t)"; an opening
		/// bracket is "( ", the form FilterNodeText keeps as a bracket.
		/// </summary>
		internal static string Track(string text)
		{
			if (text == null) return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (char ch in text) if (ch == '(') sb.Append("( "); else sb.Append('(').Append(ch).Append(')');
			return sb.ToString();
		}

		#endregion

		#region M1: the fringe

		internal void LaunchFringe()
		{
			m_Fringe = m_Root;
		}

		/// <summary>
		/// Moves the fringe one character on; false when the trie has no such symbol (and readOnly).
		/// </summary>
		internal bool CreateSymbol(char ch, bool readOnly)
		{
			if (m_Fringe == null) return false;
			Symbol next;
			if (!m_Fringe.Next.TryGetValue(ch, out next))
			{
				if (readOnly) { m_Fringe = null; return false; }
				next = new Symbol();
				m_Fringe.Next[ch] = next;
			}
			m_Fringe = next;
			return true;
		}

		internal int[] ObtainFringe()
		{
			return m_Fringe == null || m_Fringe.Text == 0 ? new int[0] : new int[] { m_Fringe.Text };
		}

		#endregion
	}
}
