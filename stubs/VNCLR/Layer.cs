// Stand-in for the native kernel library VNCLR (namespace VNPI): the Elex layer, AMAX/AMIN/ANMAX kernels computed pass by pass.
using System;
using System.Collections.Generic;
using Caldezo;
using Caldezo.Runtime;

namespace VNPI
{
	/// <summary>
	/// A layer keeps two active vectors (its first two child wardens): the kernels waiting for a pass, and
	/// those the pass wakes for the next one. A kernel's first child stream holds its precedents, the
	/// second its dependents, as 4-byte plasma handles. Values are ints: AMAX takes the max of the
	/// precedents, AMIN the min, ANMAX and ANMIN negate them; a kernel with no precedents keeps its value.
	/// </summary>
	internal static class KernelLayer
	{
		internal const int AMIN = 0x201, AMAX = 0x202, ANMIN = 0x203, ANMAX = 0x204;

		static KernelObject Kernel(KernelObject layer, int plasma)
		{
			KernelObject domain = layer.m_Ground.Domain;
			KernelObject sector = domain == null ? null : layer.m_Ground.Get(domain.Link);
			KernelObject kernel = sector == null ? null : sector.Child(plasma);
			if (kernel == null) throw new NativeException(new ObjectHandle(plasma), "No kernel " + plasma + " in the layer's sector.");
			return kernel;
		}

		static KernelObject Vector(KernelObject layer, int index)
		{
			List<KernelObject> vectors = layer.ChildrenByAge(KernelObjectKindId.Warden.ToInt32());
			if (vectors.Count < 2) throw new NativeException(new ObjectHandle(layer.Handle), "The layer has no active vectors.");
			return vectors[(layer.Link + index) % 2];
		}

		static List<int> Links(KernelObject kernel, int index)
		{
			List<int> handles = new List<int>();
			List<KernelObject> streams = kernel.ChildrenByAge(KernelObjectKindId.Stream.ToInt32());
			if (streams.Count > index)
			{
				byte[] data = streams[index].Data;
				for (int i = 0; i + 4 <= data.Length; i += 4) handles.Add(BitConverter.ToInt32(data, i));
			}
			return handles;
		}

		static void Wake(KernelObject vector, KernelObject kernel)
		{
			vector.SetMap(kernel.Plasma, kernel);
		}

		internal const int InitLayer = 0x301;

		internal static void Invoke(KernelObject layer, int reason, int argument)
		{
			if (reason != InitLayer) throw new NativeException(new ObjectHandle(reason), "Unknown invoke reason " + reason + ".");
			Init(layer);
		}

		internal static void Init(KernelObject layer)
		{
			layer.Link = 0;
			Vector(layer, 0).Map.Clear();
			Vector(layer, 1).Map.Clear();
			layer.m_Ground.Changed = true;
		}

		internal static void SetType(KernelObject layer, int plasma, int packetType)
		{
			KernelObject kernel = Kernel(layer, plasma);
			kernel.NeuronType = packetType;
			Wake(Vector(layer, 0), kernel);
		}

		internal static void SetValue(KernelObject layer, int plasma, int value)
		{
			KernelObject kernel = Kernel(layer, plasma);
			kernel.NeuronValue = value;
			kernel.m_Ground.Changed = true;
			foreach (int dependent in Links(kernel, 1)) Wake(Vector(layer, 0), Kernel(layer, dependent));
		}

		internal static int GetValue(KernelObject layer, int plasma)
		{
			return Kernel(layer, plasma).NeuronValue;
		}

		/// <summary>
		/// One pass over the waiting kernels; returns how many values changed.
		/// </summary>
		internal static int Calculate(KernelObject layer)
		{
			KernelObject current = Vector(layer, 0), next = Vector(layer, 1);
			List<int> waiting = new List<int>(current.Map.Keys);
			current.Map.Clear();
			int changed = 0;
			foreach (int plasma in waiting)
			{
				KernelObject kernel = Kernel(layer, plasma);
				List<int> precedents = Links(kernel, 0);
				if (precedents.Count == 0) continue;
				int max = int.MinValue, min = int.MaxValue;
				foreach (int p in precedents)
				{
					int v = Kernel(layer, p).NeuronValue;
					max = Math.Max(max, v);
					min = Math.Min(min, v);
				}
				int value;
				switch (kernel.NeuronType)
				{
					case AMAX: value = max; break;
					case AMIN: value = min; break;
					case ANMAX: value = -max; break;
					case ANMIN: value = -min; break;
					default: continue;
				}
				if (value == kernel.NeuronValue) continue;
				kernel.NeuronValue = value;
				changed++;
				foreach (int dependent in Links(kernel, 1)) Wake(next, Kernel(layer, dependent));
			}
			layer.Link = 1 - layer.Link;
			layer.m_Ground.Changed = true;
			return changed;
		}
	}
}
