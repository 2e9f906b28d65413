using System;
using System.Collections.Generic;
using System.IO;
using VNPI;

namespace Caldezo.Runtime
{
	/// <summary>
	/// Reports of the kernel's state, written to the environment's standard output stream.
	/// </summary>
	public sealed class Diagnostics
	{
		Diagnostics()
		{
		}

		static void Write(string text)
		{
			Environment current = Environment.Current;
			if (current == null || current.m_StdOut == null)
			{
				Console.Out.Write(text);
				return;
			}
			StreamWriter writer = new StreamWriter(current.m_StdOut);
			writer.Write(text);
			writer.Flush();
		}

		/// <summary>
		/// One line a store: its file, its objects and the next handle.
		/// </summary>
		public static void DumpMemory()
		{
			foreach (KernelGround ground in KernelGround.OpenGrounds())
				Write(string.Format("ground {0}: {1} objects, next handle {2}, {3} savepoints{4}{5}",
					ground.File, ground.Objects.Count, ground.Next + 1, ground.Snapshots.Count, ground.Changed ? ", changed" : "", System.Environment.NewLine));
		}

		/// <summary>
		/// One line an entry of the warden: key, handle, kind and type of the object.
		/// </summary>
		public static void DumpObject(NativeWarden warden)
		{
			KernelObject self = warden.KernelObject;
			Write(string.Format("warden {0} ({1} entries){2}", self.Handle, self.Map.Count, System.Environment.NewLine));
			foreach (KeyValuePair<int, int> entry in self.Map)
			{
				KernelObject o = self.m_Ground.Get(entry.Value);
				Write(string.Format("  {0} -> {1} kind {2} type {3}{4}", entry.Key, entry.Value, o == null ? 0 : o.Kind, o == null ? 0 : o.TypeId, System.Environment.NewLine));
			}
		}
	}
}

// namespaces named in using lines
namespace Caldezo.Diagnostics
{
}

namespace Caldezo.Typedef
{
}
