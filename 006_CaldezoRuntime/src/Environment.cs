using System;
using System.Collections;
using System.Threading;
using VNPI;
using Caldezo;
using Caldezo.Specialized;

namespace Caldezo.Runtime
{
	/// <summary>
	/// The runtime of the process: the stream vendor that knows the database files, the object mother
	/// that knows the kernel classes, and the stores and domains made over them.
	/// </summary>
	public class Environment : DisposableObject
	{
		static Environment s_Current;

		internal Hashtable m_MotherClassesMap;
		internal KernelGround m_Liquid;
		internal KernelObject m_Vendor;
		internal NativeMother m_Mother;
		internal System.IO.Stream m_StdOut;

		static Environment()
		{
			KernelObject.Revive = NativeWarden.Revive;
		}

		Environment()
		{
			m_Liquid = new KernelGround(null, false);
			m_Vendor = m_Liquid.Allocate(KernelObject.Vendor);
			m_Mother = new NativeMother(new LiquidReference(m_Liquid.Allocate(KernelObjectKindId.Warden.ToInt32())), true);
		}

		public static Environment ConstructInstance()
		{
			s_Current = new Environment();
			return s_Current;
		}

		public static Environment Current => s_Current;

		#region events
		public event ThreadExceptionEventHandler RuntimeException
		{
			add { GetEventHandlerList().AddHandler(EventKeys.RuntimeExceptionEvent, value); }
			remove { if (m_Events != null) m_Events.RemoveHandler(EventKeys.RuntimeExceptionEvent, value); }
		}

		/// <summary>
		/// Raised when the runtime asks for memory to be collected.
		/// </summary>
		public event EventHandler Collecting
		{
			add { GetEventHandlerList().AddHandler(EventKeys.CollectingEvent, value); }
			remove { if (m_Events != null) m_Events.RemoveHandler(EventKeys.CollectingEvent, value); }
		}

		internal static void RaiseRuntimeException(Exception exception, bool rethrow)
		{
			Environment current = s_Current;
			ThreadExceptionEventHandler handler = (current == null || current.m_Events == null) ? null : (ThreadExceptionEventHandler)current.m_Events[EventKeys.RuntimeExceptionEvent];
			if (handler != null) handler(current, new ThreadExceptionEventArgs(exception));
			if (rethrow || handler == null) throw exception;
		}
		#endregion

		public IConnector CurrentStreamVendor => (IConnector)NativeWarden.GetComposite(m_Vendor, ObjectHandle.Null, ObjectHandle.Null);

		public IDiaphragm CurrentObjectMother => m_Mother;

		/// <summary>
		/// The file that the vendor registered under the handle; null for an object of a liquid memory.
		/// </summary>
		static string FileOf(IConnector vendor, ObjectHandle file)
		{
			KernelObject entry = NativeWarden.KernelOf(vendor).m_Ground.Get(file.ToInt32());
			if (entry == null) throw new NativeException(file, "No file " + file + " with this vendor.");
			return entry.Kind == KernelObject.File ? (string)entry.Value : null;
		}

		static KernelGround GroundOf(IConnector ground)
		{
			return NativeWarden.KernelOf(ground).m_Ground;
		}

		/// <summary>
		/// A store in memory only.
		/// </summary>
		public IConnector CreateLiquidMemory(int clusterFrameSize, int clusterCount)
		{
			return (IConnector)NativeWarden.GetComposite(new KernelGround(null, false).Root, ObjectHandle.Null, ObjectHandle.Null);
		}

		/// <summary>
		/// A new, empty store on the vendor's file.
		/// </summary>
		public IConnector CreateGroundStream(IConnector vendor, ObjectHandle ground, int clusterFrameSize, int clusterCount)
		{
			KernelGround store = new KernelGround(FileOf(vendor, ground), false);
			store.Changed = true;
			store.Save();
			return (IConnector)NativeWarden.GetComposite(store.Root, ObjectHandle.Null, ObjectHandle.Null);
		}

		public IConnector ReviveGroundStream(IConnector vendor, ObjectHandle ground)
		{
			return ReviveGroundStream(vendor, ground, false);
		}

		/// <summary>
		/// Reads the store of the vendor's file back.
		/// </summary>
		public IConnector ReviveGroundStream(IConnector vendor, ObjectHandle ground, bool readOnly)
		{
			KernelGround store = KernelGround.Open(FileOf(vendor, ground), readOnly);
			return (IConnector)NativeWarden.GetComposite(store.Root, ObjectHandle.Null, ObjectHandle.Null);
		}

		/// <summary>
		/// Makes the root object a domain with its sector; the factory's context becomes its component.
		/// </summary>
		public IWorkspace CreateDomain(string name, IConnector ground, ObjectHandle root, IDomainFactory factory, bool versions)
		{
			KernelGround store = GroundOf(ground);
			KernelObject domain = store.Get(root.ToInt32());
			if (domain == null) throw new NativeException(root, "No object " + root + " for the domain.");
			domain.Kind = KernelObject.Domain;
			domain.Value = name;
			KernelObject sector = store.Allocate(KernelObject.Sector);
			// a new sector hands out plasma handles from 65536 on; the lower ones are left to the schema's fixed handles
			sector.Sequence = 0xFFFF;
			domain.Link = sector.Handle;
			return BindDomain(domain, ground, factory, true);
		}

		public IWorkspace ReviveDomain(IConnector ground, ObjectHandle root, IDomainFactory factory)
		{
			KernelObject domain = GroundOf(ground).Get(root.ToInt32());
			if (domain == null || domain.Kind != KernelObject.Domain) throw new NativeException(root, "No domain at " + root + ".");
			return BindDomain(domain, ground, factory, false);
		}

		IWorkspace BindDomain(KernelObject domain, IConnector ground, IDomainFactory factory, bool creating)
		{
			DomainConnector connector = new DomainConnector(domain);
			connector.m_Environment = this;
			connector.m_Name = (string)domain.Value;
			connector.m_GroundConnector = ground;
			domain.Connector = connector;
			Collecting += connector.OnMemoryCollecting;
			IWorkspace workspace = connector.PeekDomain();
			object context = factory.CreateContext(connector.m_Name, creating);
			domain.Component = context;
			IComponent component = context as IComponent;
			if (component != null) component.SetConnector(creating ? SerializeDirection.Init : SerializeDirection.Load, workspace);
			return workspace;
		}

		/// <summary>
		/// Asks the application to let go of what it can, then collects.
		/// </summary>
		public void Collect()
		{
			EventHandler handler = m_Events == null ? null : (EventHandler)m_Events[EventKeys.CollectingEvent];
			if (handler != null) handler(this, EventArgs.Empty);
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// Where the diagnostic dumps go; null sends them to the console.
		/// </summary>
		public void SetStdOutStream(System.IO.Stream stream)
		{
			m_StdOut = stream;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				KernelGround.SaveAll();
				if (s_Current == this) s_Current = null;
			}
			base.Dispose(disposing);
		}
	}
}
