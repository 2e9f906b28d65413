using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;
using Caldezo.Specialized;

namespace Caldezo.Runtime
{
	/// <summary>
	/// A view of a kernel warden: a map from plasma keys to kernel objects. Views are cheap and
	/// disposing one leaves the object; the objects, their components and their events stay in
	/// the kernel.
	/// </summary>
	public class NativeWarden : InstanceComposite, IContainer, IContainerEvents, IConnectorEx, IEnumerable
	{
		public NativeWarden(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive, ObjectHandle objectPlasma, ObjectHandle parentGround)
			: base(reference, exclusive, objectPlasma, parentGround)
		{
		}

		#region kernel objects and their views
		/// <summary>
		/// Wraps a kernel object in the view class of its kind, or of the class registered for it.
		/// </summary>
		internal static IComposite GetComposite(KernelObject kernelObject, ObjectHandle objectPlasma, ObjectHandle parentGround)
		{
			IReference reference = new LiquidReference(kernelObject);
			int kind = kernelObject.Kind;
			if (kind == KernelObjectKindId.Scalar.ToInt32())
				return new InstanceComposite(reference, true, objectPlasma, parentGround);
			if (kind == VNPI.KernelObject.Sector)
				return new NativeSector(reference, true, objectPlasma, parentGround);
			if (kind == KernelObjectKindId.Stream.ToInt32())
				return new StreamComposite(reference, true, objectPlasma, parentGround);
			IntPtr classPtr = global::Module.ClassOfKind(kind);
			Hashtable map = Environment.Current == null ? null : Environment.Current.m_MotherClassesMap;
			Type type = (classPtr == IntPtr.Zero || map == null) ? null : map[classPtr] as Type;
			if (type != null && type != typeof(NativeWarden))
			{
				return (IComposite)System.Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					new object[] { reference, true, objectPlasma, parentGround }, null);
			}
			return new NativeWarden(reference, true, objectPlasma, parentGround);
		}

		internal static KernelObject KernelOf(object connector)
		{
			if (connector is InstanceDiaphragm) return ((InstanceDiaphragm)connector).KernelObject;
			if (connector is Stream) return ((Stream)connector).KernelObject;
			if (connector is LiquidReference) return ((LiquidReference)connector).KernelObject;
			return null;
		}

		static DomainConnector DomainOf(KernelObject kernelObject)
		{
			KernelObject domain = kernelObject.m_Ground.Domain;
			return domain == null ? null : domain.Connector as DomainConnector;
		}

		/// <summary>
		/// Hands the component its connector, which lives as long as the kernel object.
		/// </summary>
		static void Bind(KernelObject kernelObject, object component, SerializeDirection direction)
		{
			kernelObject.Component = component;
			IComponent target = component as IComponent;
			if (target != null)
			{
				if (kernelObject.Connector == null)
					kernelObject.Connector = GetComposite(kernelObject, new ObjectHandle(kernelObject.Plasma), ObjectHandle.Null);
				target.SetConnector(direction, (IConnector)kernelObject.Connector);
			}
		}

		/// <summary>
		/// Makes the component of a stored object again, through the domain's activator, from its type id.
		/// </summary>
		internal static object Revive(KernelObject kernelObject)
		{
			DomainConnector domain = DomainOf(kernelObject);
			if (domain == null || domain.m_Activator == null) return null;
			kernelObject.Revived = true;
			object instance = null;
			ObjectHandle kind = new ObjectHandle(kernelObject.Kind);
			domain.m_Activator.CreateInstance(domain.PeekDomain(), new ObjectHandle(kernelObject.TypeId), null, ref instance, ref kind);
			if (instance != null) Bind(kernelObject, instance, SerializeDirection.Load);
			return instance;
		}

		KernelObject Child(ObjectHandle plasma)
		{
			return KernelObject.Child(plasma.ToInt32());
		}

		KernelObject ChildOrThrow(ObjectHandle plasma)
		{
			KernelObject child = Child(plasma);
			if (child == null) throw new NativeException(plasma, "No object " + plasma + " in this container.");
			return child;
		}
		#endregion

		#region IContainer
		public virtual IComposite AttachConnector(ObjectHandle plasma)
		{
			KernelObject self = KernelObject;
			// the container's component subscribes to its events when it is made
			self.GetComponent();
			ConnectorAttachEventArgs e = new ConnectorAttachEventArgs(false, this, plasma, null);
			OnConnectorAttach(e);
			if (e.Handled) return e.Dependent;
			KernelObject child = self.Child(plasma.ToInt32());
			return child == null ? null : GetComposite(child, plasma, new ObjectHandle(self.Handle));
		}

		/// <summary>
		/// Makes a child whose kind and component the domain's activator gives for the type.
		/// </summary>
		public virtual IComposite CreateConnector(ObjectHandle plasma, ObjectHandle typeID)
		{
			KernelObject self = KernelObject;
			ConnectorCreateEventArgs e = new ConnectorCreateEventArgs(false, this, plasma, typeID, null);
			OnConnectorCreate(e);
			if (e.Handled) return e.Dependent;
			object instance = null;
			ObjectHandle kind = ObjectHandle.Null;
			DomainConnector domain = DomainOf(self);
			if (domain != null && domain.m_Activator != null)
				domain.m_Activator.CreateInstance(domain.PeekDomain(), typeID, null, ref instance, ref kind);
			if (kind == ObjectHandle.Null)
				kind = instance is IComponent ? KernelObjectKindId.Warden : KernelObjectKindId.Scalar;
			KernelObject child = self.Newobj(plasma.ToInt32(), kind.ToInt32());
			child.TypeId = typeID.ToInt32();
			if (child.IsScalar) child.Value = instance;
			else if (instance != null) Bind(child, instance, SerializeDirection.Init);
			return GetComposite(child, plasma, new ObjectHandle(self.Handle));
		}

		/// <summary>
		/// Maps the key to an object that exists already: both containers then share it.
		/// </summary>
		public virtual void EngageConnector(ObjectHandle plasma, IConnector connector)
		{
			ConnectorEngageEventArgs e = new ConnectorEngageEventArgs(false, this, plasma, connector);
			OnConnectorEngage(e);
			if (e.Handled) return;
			KernelObject target = KernelOf(connector);
			if (target == null) throw new ArgumentException("The connector is no kernel object.", "connector");
			KernelObject.SetMap(plasma.ToInt32(), target);
		}

		public virtual void RemoveConnector(ObjectHandle plasma)
		{
			ConnectorRemoveEventArgs e = new ConnectorRemoveEventArgs(false, this, plasma);
			OnConnectorRemove(e);
			if (e.Handled) return;
			KernelObject.SetMap(plasma.ToInt32(), null);
		}
		#endregion

		#region IContainerEvents
		public event ConnectorCreateEventHandler ConnectorCreate
		{
			add { KernelObject.GetEvents().AddHandler(EventKeys.ConnectorCreateEvent, value); }
			remove { KernelObject.GetEvents().RemoveHandler(EventKeys.ConnectorCreateEvent, value); }
		}

		public event ConnectorEngageEventHandler ConnectorEngage
		{
			add { KernelObject.GetEvents().AddHandler(EventKeys.ConnectorEngageEvent, value); }
			remove { KernelObject.GetEvents().RemoveHandler(EventKeys.ConnectorEngageEvent, value); }
		}

		public event ConnectorRemoveEventHandler ConnectorRemove
		{
			add { KernelObject.GetEvents().AddHandler(EventKeys.ConnectorRemoveEvent, value); }
			remove { KernelObject.GetEvents().RemoveHandler(EventKeys.ConnectorRemoveEvent, value); }
		}

		public event ConnectorAttachEventHandler ConnectorAttach
		{
			add { KernelObject.GetEvents().AddHandler(EventKeys.ConnectorAttachEvent, value); }
			remove { KernelObject.GetEvents().RemoveHandler(EventKeys.ConnectorAttachEvent, value); }
		}

		Delegate Handler(object key)
		{
			EventHandlerList events = KernelObject.Events;
			return events == null ? null : events[key];
		}

		protected virtual void OnConnectorCreate(ConnectorCreateEventArgs e)
		{
			ConnectorCreateEventHandler handler = (ConnectorCreateEventHandler)Handler(EventKeys.ConnectorCreateEvent);
			if (handler != null) handler(this, e);
		}

		protected virtual void OnConnectorEngage(ConnectorEngageEventArgs e)
		{
			ConnectorEngageEventHandler handler = (ConnectorEngageEventHandler)Handler(EventKeys.ConnectorEngageEvent);
			if (handler != null) handler(this, e);
		}

		protected virtual void OnConnectorRemove(ConnectorRemoveEventArgs e)
		{
			ConnectorRemoveEventHandler handler = (ConnectorRemoveEventHandler)Handler(EventKeys.ConnectorRemoveEvent);
			if (handler != null) handler(this, e);
		}

		protected virtual void OnConnectorAttach(ConnectorAttachEventArgs e)
		{
			ConnectorAttachEventHandler handler = (ConnectorAttachEventHandler)Handler(EventKeys.ConnectorAttachEvent);
			if (handler != null) handler(this, e);
		}
		#endregion

		#region map access
		/// <summary>
		/// Makes a bare child of the given kind under the key.
		/// </summary>
		public void Newobj(ObjectHandle plasma, ObjectHandle kindId)
		{
			KernelObject.Newobj(plasma.ToInt32(), kindId.ToInt32());
		}

		/// <summary>
		/// Makes a new root object in this store (a ground or liquid memory) and returns its handle.
		/// </summary>
		public ObjectHandle Create(int kind, int flags)
		{
			return new ObjectHandle(KernelObject.m_Ground.Allocate(KernelObjectKindId.Warden.ToInt32()).Handle);
		}

		/// <summary>
		/// Registers a file with this stream vendor and returns its handle.
		/// </summary>
		public ObjectHandle Remote(string server, string file, bool readOnly)
		{
			KernelObject self = KernelObject;
			KernelObject entry = self.m_Ground.Allocate(VNPI.KernelObject.File);
			entry.Value = Path.GetFullPath(file);
			entry.Plasma = entry.Handle;
			self.SetMap(entry.Handle, entry);
			return new ObjectHandle(entry.Handle);
		}

		public ObjectHandle Extern(string server, string file)
		{
			return Remote(server, file, false);
		}

		public long Length(ObjectHandle stream)
		{
			return ChildOrThrow(stream).Data.Length;
		}

		/// <summary>
		/// Writes a handle into the child stream at the byte offset.
		/// </summary>
		public void Update(ObjectHandle stream, long offset, ObjectHandle value)
		{
			ChildOrThrow(stream).Write(offset, BitConverter.GetBytes(value.ToInt32()), 0, 4);
		}

		public void Invoke(ObjectHandle reason, int argument, IntPtr data)
		{
			KernelLayer.Invoke(KernelObject, reason.ToInt32(), argument);
		}

		/// <summary>
		/// The keys under which this warden maps the object with the given handle.
		/// </summary>
		public ObjectHandle[] KeysOf(ObjectHandle target)
		{
			int[] keys = KernelObject.KeysOf(target.ToInt32());
			ObjectHandle[] result = new ObjectHandle[keys.Length];
			for (int i = 0; i < keys.Length; i++) result[i] = new ObjectHandle(keys[i]);
			return result;
		}

		public bool HasMap(ObjectHandle plasma)
		{
			return KernelObject.Map.ContainsKey(plasma.ToInt32());
		}

		/// <summary>
		/// Delete removes the key's mapping; otherwise the key is mapped to the object with the target handle.
		/// </summary>
		public void SetMap(ObjectHandle plasma, MapAccess access, ObjectHandle target)
		{
			KernelObject self = KernelObject;
			if (access == MapAccess.Delete)
			{
				self.SetMap(plasma.ToInt32(), null);
				return;
			}
			KernelObject targetObject = self.m_Ground.Get(target.ToInt32());
			if (targetObject == null) throw new NativeException(target, "No object " + target + " in this store.");
			self.SetMap(plasma.ToInt32(), targetObject);
		}

		public int Count => KernelObject.Map.Count;

		public void Clear()
		{
			KernelObject self = KernelObject;
			self.Map.Clear();
			self.m_Ground.Changed = true;
		}

		/// <summary>
		/// Key/value pairs: the plasma key and the handle of the object it maps.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new VectorEnumerator(new LiquidReference(KernelObject), true);
		}

		/// <summary>
		/// A new view of the same object.
		/// </summary>
		public object GetContainer()
		{
			return Clone();
		}
		#endregion
	}
}
