// Stand-in for the native kernel library VNCLR: the entry points of the global Module that the runtime calls, over the managed store.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Caldezo;
using VNPI;

internal static unsafe partial class Module
{
	static readonly object s_OperativeLock = new object();
	static readonly Dictionary<int, IntPtr> s_Classes = new Dictionary<int, IntPtr>();

	public static void VnpiEnterOperativeLock() { Monitor.Enter(s_OperativeLock); }
	public static void VnpiLeaveOperativeLock() { Monitor.Exit(s_OperativeLock); }

	// class tables: distinct tokens, never dereferenced
	static _s_itbl_GenericObject* Itbl(int n) { return (_s_itbl_GenericObject*)new IntPtr(0x1000 + n * 16).ToPointer(); }
	public static _s_itbl_GenericObject* get_itbl_VNKernel() { return Itbl(1); }
	public static _s_itbl_GenericObject* get_itbl_VNLayer() { return Itbl(2); }
	public static _s_itbl_GenericObject* get_itbl_M1Neuron() { return Itbl(3); }
	public static _s_itbl_GenericObject* get_itbl_M1Sector() { return Itbl(4); }
	public static _s_itbl_GenericObject* get_itbl_M1Symbol() { return Itbl(5); }
	public static _s_itbl_GenericObject* get_itbl_M3Conjun() { return Itbl(6); }
	public static _s_itbl_GenericObject* get_itbl_M3Disjun() { return Itbl(7); }
	public static _s_itbl_GenericObject* get_itbl_M3Sector() { return Itbl(8); }
	public static _s_itbl_GenericObject* get_itbl_M3Vertex() { return Itbl(9); }

	/// <summary>
	/// The object factory: objects made with this kind get this class.
	/// </summary>
	public static void VFObjectFactory__Register(_s_root_GenericObject* mother, int kind, _s_itbl_GenericObject* cls)
	{
		s_Classes[kind] = new IntPtr(cls);
	}

	internal static IntPtr ClassOfKind(int kind)
	{
		IntPtr cls;
		return s_Classes.TryGetValue(kind, out cls) ? cls : IntPtr.Zero;
	}

	// the component of a kernel object, and its workspace
	public static object ci(_s_root_GenericObject* o) { return KernelObject.FromPointer(o).GetComponent(); }
	public static void cj(_s_root_GenericObject* o, object value) { KernelObject.FromPointer(o).SetComponent(value); }
	public static IWorkspace ck(_s_root_GenericObject* o)
	{
		KernelObject domain = KernelObject.FromPointer(o).m_Ground.Domain;
		IConnector connector = domain == null ? null : domain.Connector as IConnector;
		return connector == null ? null : connector.Workspace;
	}

	// stack traces kept for diagnostics
	public static string cd(StackTrace trace) { return trace.ToString(); }
	public static string ce() { return new StackTrace(1, true).ToString(); }
}
