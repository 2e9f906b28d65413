// Stand-in for the native kernel library VNCLR (namespace VNPI): kernel objects kept by handle in a managed store that is written to the database file and read back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Caldezo;
using Caldezo.Runtime;

namespace VNPI
{
	public struct _s_root_GenericObject { }
	public struct _s_itbl_GenericObject { }

	// iterator classes: distinct tokens, never dereferenced
	public static unsafe class VFUnionIterator { public static _s_itbl_GenericObject* ItblPtr => (_s_itbl_GenericObject*)new IntPtr(0x2010).ToPointer(); }
	public static unsafe class VFInnerIterator { public static _s_itbl_GenericObject* ItblPtr => (_s_itbl_GenericObject*)new IntPtr(0x2020).ToPointer(); }

	/// <summary>
	/// One kernel object. A pointer to it is its GCHandle, so the runtime's pointer code can pass it around.
	/// </summary>
	internal class KernelObject
	{
		// kinds the kernel keeps for itself; the others come from the callers (8, 9, 11, 31, 32...)
		internal const int Ground = 1, Domain = 2, Sector = 3, Vendor = 5, File = 6;

		internal KernelGround m_Ground;
		internal int Handle, Plasma, Kind, TypeId;
		internal object Value;
		internal SortedDictionary<int, int> Map = new SortedDictionary<int, int>();
		internal byte[] Data = new byte[0];
		internal int Sequence, Link, NeuronType, NeuronValue;

		// transient: the managed component, the connector handed to it, and the events of the object
		internal object Component;
		internal object Connector;
		internal EventHandlerList Events;
		GCHandle m_Pin;

		/// <summary>
		/// Called by the runtime when a stored object is first asked for its component.
		/// </summary>
		internal static Func<KernelObject, object> Revive;
		bool m_Reviving;
		// set once an activator was asked for the component, so one that gives none is not asked again
		internal bool Revived;

		internal unsafe _s_root_GenericObject* Pointer
		{
			get
			{
				if (!m_Pin.IsAllocated) m_Pin = GCHandle.Alloc(this);
				return (_s_root_GenericObject*)GCHandle.ToIntPtr(m_Pin).ToPointer();
			}
		}

		internal static unsafe KernelObject FromPointer(_s_root_GenericObject* p)
		{
			return p == null ? null : (KernelObject)GCHandle.FromIntPtr(new IntPtr(p)).Target;
		}

		internal bool IsScalar { get { return Kind == KernelObjectKindId.Scalar.ToInt32(); } }

		internal object GetComponent()
		{
			if (IsScalar) return Value;
			if (Component == null && TypeId != 0 && Revive != null && !m_Reviving && !Revived)
			{
				m_Reviving = true;
				try { Revive(this); }
				finally { m_Reviving = false; }
			}
			return Component;
		}

		internal void SetComponent(object value)
		{
			if (IsScalar) { Value = value; m_Ground.Changed = true; }
			else Component = value;
		}

		internal EventHandlerList GetEvents()
		{
			if (Events == null) Events = new EventHandlerList();
			return Events;
		}

		internal KernelObject Child(int plasma)
		{
			int h;
			return Map.TryGetValue(plasma, out h) ? m_Ground.Get(h) : null;
		}

		internal KernelObject Newobj(int plasma, int kind)
		{
			KernelObject o = m_Ground.Allocate(kind);
			o.Plasma = plasma;
			Map[plasma] = o.Handle;
			return o;
		}

		internal void SetMap(int plasma, KernelObject target)
		{
			if (target == null) Map.Remove(plasma);
			else
			{
				if (target.m_Ground != m_Ground) throw new NativeException(new ObjectHandle(target.Handle), "The object belongs to another ground.");
				Map[plasma] = target.Handle;
			}
			m_Ground.Changed = true;
		}

		internal int[] KeysOf(int handle)
		{
			List<int> keys = new List<int>();
			foreach (KeyValuePair<int, int> pair in Map)
				if (pair.Value == handle) keys.Add(pair.Key);
			return keys.ToArray();
		}

		/// <summary>
		/// Child objects in the order they were made.
		/// </summary>
		internal List<KernelObject> ChildrenByAge(int kind)
		{
			List<KernelObject> list = new List<KernelObject>();
			foreach (int h in Map.Values)
			{
				KernelObject o = m_Ground.Get(h);
				if (o != null && o.Kind == kind && !list.Contains(o)) list.Add(o);
			}
			list.Sort(delegate(KernelObject a, KernelObject b) { return a.Handle.CompareTo(b.Handle); });
			return list;
		}

		internal void Write(long offset, byte[] buffer, int index, int count)
		{
			if (offset + count > Data.Length) Array.Resize(ref Data, (int)offset + count);
			Array.Copy(buffer, index, Data, offset, count);
			m_Ground.Changed = true;
		}

		internal void SetLength(long length)
		{
			Array.Resize(ref Data, (int)length);
			m_Ground.Changed = true;
		}

		internal void WriteTo(BinaryWriter w)
		{
			w.Write(Handle); w.Write(Plasma); w.Write(Kind); w.Write(TypeId);
			w.Write(Sequence); w.Write(Link); w.Write(NeuronType); w.Write(NeuronValue);
			w.Write(Map.Count);
			foreach (KeyValuePair<int, int> pair in Map) { w.Write(pair.Key); w.Write(pair.Value); }
			w.Write(Data.Length); w.Write(Data);
			byte[] value = new byte[0];
			if (Value != null && Value.GetType().IsSerializable)
			{
				MemoryStream ms = new MemoryStream();
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, Value);
				value = ms.ToArray();
			}
			w.Write(value.Length); w.Write(value);
		}

		internal void ReadFrom(BinaryReader r)
		{
			Plasma = r.ReadInt32(); Kind = r.ReadInt32(); TypeId = r.ReadInt32();
			Sequence = r.ReadInt32(); Link = r.ReadInt32(); NeuronType = r.ReadInt32(); NeuronValue = r.ReadInt32();
			Map.Clear();
			for (int n = r.ReadInt32(); n > 0; n--) { int k = r.ReadInt32(); Map[k] = r.ReadInt32(); }
			Data = r.ReadBytes(r.ReadInt32());
			byte[] value = r.ReadBytes(r.ReadInt32());
			Value = value.Length == 0 ? null : new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new MemoryStream(value));
		}
	}

	/// <summary>
	/// A store of kernel objects: one database file, or memory only when File is null.
	/// </summary>
	internal class KernelGround
	{
		const int Signature = 0x49504E56, Version = 1;
		static readonly List<KernelGround> s_Open = new List<KernelGround>();

		internal string File;
		internal bool ReadOnly, Changed;
		internal int Next;
		internal Dictionary<int, KernelObject> Objects = new Dictionary<int, KernelObject>();
		internal KernelObject Root;
		internal List<byte[]> Snapshots = new List<byte[]>();

		static KernelGround()
		{
			// the console never closes its workspace: what is open is written when the process ends
			AppDomain.CurrentDomain.ProcessExit += delegate { SaveAll(); };
			AppDomain.CurrentDomain.DomainUnload += delegate { SaveAll(); };
		}

		internal KernelGround(string file, bool readOnly)
		{
			File = file;
			ReadOnly = readOnly;
			Root = new KernelObject();
			Root.m_Ground = this;
			Root.Kind = KernelObject.Ground;
			if (file != null) lock (s_Open) s_Open.Add(this);
		}

		internal static KernelGround Open(string file, bool readOnly)
		{
			KernelGround g = new KernelGround(file, readOnly);
			using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				g.Read(fs);
			return g;
		}

		internal static KernelGround[] OpenGrounds()
		{
			lock (s_Open) return s_Open.ToArray();
		}

		internal static void SaveAll()
		{
			KernelGround[] open;
			lock (s_Open) open = s_Open.ToArray();
			foreach (KernelGround g in open)
			{
				// at the end of the process there is no caller left to tell
				try { g.Save(); }
				catch (IOException e) { Console.Error.WriteLine(e.Message); }
				catch (UnauthorizedAccessException e) { Console.Error.WriteLine(e.Message); }
			}
		}

		internal KernelObject Allocate(int kind)
		{
			KernelObject o = new KernelObject();
			o.m_Ground = this;
			o.Handle = ++Next;
			o.Kind = kind;
			Objects[o.Handle] = o;
			Changed = true;
			return o;
		}

		internal KernelObject Get(int handle)
		{
			KernelObject o;
			return Objects.TryGetValue(handle, out o) ? o : null;
		}

		/// <summary>
		/// The domain whose root lives in this ground.
		/// </summary>
		internal KernelObject Domain
		{
			get
			{
				if (m_Domain == null || m_Domain.Kind != KernelObject.Domain || Get(m_Domain.Handle) != m_Domain)
				{
					m_Domain = null;
					foreach (KernelObject o in Objects.Values)
						if (o.Kind == KernelObject.Domain) m_Domain = o;
				}
				return m_Domain;
			}
		}
		KernelObject m_Domain;

		internal void Save()
		{
			if (File == null || ReadOnly || !Changed) return;
			using (FileStream fs = new FileStream(File, FileMode.Create, FileAccess.Write))
				Write(fs);
			Changed = false;
		}

		internal void Close()
		{
			Save();
			lock (s_Open) s_Open.Remove(this);
		}

		internal void Write(System.IO.Stream stream)
		{
			BinaryWriter w = new BinaryWriter(stream);
			w.Write(Signature); w.Write(Version); w.Write(Next); w.Write(Objects.Count);
			List<int> handles = new List<int>(Objects.Keys);
			handles.Sort();
			foreach (int h in handles) Objects[h].WriteTo(w);
			w.Flush();
		}

		/// <summary>
		/// Reads the objects back in place: an object that exists keeps its component and events.
		/// </summary>
		internal void Read(System.IO.Stream stream)
		{
			BinaryReader r = new BinaryReader(stream);
			if (stream.Length < 8 || r.ReadInt32() != Signature || r.ReadInt32() != Version)
				throw new NativeException(ErrorResults.FileVersion, "Not a database file of this version: " + File);
			Next = r.ReadInt32();
			Dictionary<int, KernelObject> objects = new Dictionary<int, KernelObject>();
			for (int n = r.ReadInt32(); n > 0; n--)
			{
				int h = r.ReadInt32();
				KernelObject o = Get(h);
				if (o == null) { o = new KernelObject(); o.m_Ground = this; o.Handle = h; }
				o.ReadFrom(r);
				objects[h] = o;
			}
			Objects = objects;
		}

		internal byte[] Snapshot()
		{
			MemoryStream ms = new MemoryStream();
			Write(ms);
			return ms.ToArray();
		}

		internal void Restore(byte[] snapshot)
		{
			Read(new MemoryStream(snapshot));
			Changed = true;
		}
	}
}
