/*
 * Keeps a command's controls in a list and mirrors each change to the owner: Add and the index
 * setter attach, while Remove and the setter detach.
 */
using System.Collections;

namespace Caldezo.Windows.Forms.ComponentModel
{
	/// <summary>
	/// The controls of a command: adding one attaches it to the owner, removing detaches it.
	/// </summary>
	internal class UiControlsCollection : IUiControlsCollection
	{
		private IUiContainerInternal m_Owner;
		private ArrayList m_List = new ArrayList();

		public UiControlsCollection(IUiContainerInternal owner)
		{
			m_Owner = owner;
		}

		public int Add(IUiControl control)
		{
			int index = m_List.Add(control);
			m_Owner.AttachControl(control);
			return index;
		}

		public void Remove(IUiControl control)
		{
			// A control not in the list is ignored, so the owner gets no DetachControl for it.
			if (m_List.Contains(control))
			{
				m_Owner.DetachControl(control);
				m_List.Remove(control);
			}
		}

		public IUiControl this[int index]
		{
			get { return (IUiControl)m_List[index]; }
			set
			{
				// The old control is detached before its slot is overwritten; a bad index throws
				// on this read, before the owner is touched.
				m_Owner.DetachControl((IUiControl)m_List[index]);
				m_List[index] = value;
				m_Owner.AttachControl(value);
			}
		}

		public int Count { get { return m_List.Count; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return m_List.SyncRoot; } }
		public void CopyTo(System.Array array, int index) { m_List.CopyTo(array, index); }
		public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }
	}
}
