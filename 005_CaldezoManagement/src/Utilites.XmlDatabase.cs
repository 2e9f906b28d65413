using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

using Caldezo;
using Caldezo.Collections.Specialized;
using Caldezo.Integrator;
using Caldezo.Management.Security.Reflection;
using Caldezo.Runtime;
using Caldezo.Security;
using Caldezo.Specialized;

namespace Caldezo.Management
{
	// The XML database format (ExportWorkspace writes it, ImportDatabase reads it; templates and
	// Import/*.xvnn files are such files). The root <workspace sequence="S" SectorGround="G"> holds
	// one element per stored object, each with a GroundHandle unique in the file: <warden>,
	// <scalar Type="System.String">text</scalar> (Type is a .NET type name; an empty text is an
	// empty string, or no value for other types; Caldezo.ObjectHandle values are handles),
	// <stream> (base64 text) or <object Kind="n">; an optional TypeId="h" names its type. A warden
	// lists its children as <item PlasmaHandle="h" GroundHandle="g"/>. The object G is the sector:
	// its items (numbers or "#n") are the database's named objects (Specialized.Concepts has the
	// system ones). A handle h is a number (kept, or renumbered on a merge import when it is at
	// least Concepts.FirstUserHandle), "#n" (kept) or "?Table.Field='value'" (the row of that
	// table, looked up once the rest is imported). An item without GroundHandle puts the named
	// object h itself into the warden. Objects that exist already under a handle are kept and get
	// the file's children added; S only raises the database's sequence.
	public sealed partial class Utilites
	{
		/// <summary>
		/// Writes the whole database; the callers pass true for the flag.
		/// </summary>
		public static void ExportDatabase(IWorkspace workspace, XmlWriter xw, bool whole)
		{
			ExportWorkspace(workspace, xw);
		}

		public static void ImportDatabase(IWorkspace workspace, XmlReader xr, IDictionary plasmaMap)
		{
			XmlDocument document = new XmlDocument();
			document.Load(xr);
			// Comments and other non-element nodes are left out of the import.
			foreach (XmlNode node in document.SelectNodes("//comment()|//processing-instruction()"))
				node.ParentNode.RemoveChild(node);
			ImportWorkspace(workspace, document.DocumentElement, plasmaMap);
			workspace.Savepoints.Flush();
		}

		static void ExportComposite(NativeWarden composite, XmlWriter xw, HandleObjectDictionary souls)
		{
			souls[composite.GroundHandle] = composite.GroundHandle;
			WriteSoulStart(xw, composite, "warden");

			ArrayList pending = new ArrayList();
			foreach (DictionaryEntry de in composite)
			{
				ObjectHandle plasma = (ObjectHandle)de.Key;
				using (IComposite child = composite.AttachConnector(plasma))
				{
					xw.WriteStartElement("item");
					xw.WriteAttributeString("PlasmaHandle", plasma.ToInt64().ToString());
					xw.WriteAttributeString("GroundHandle", child.GroundHandle.ToInt64().ToString());
					xw.WriteEndElement();
					if (souls[child.GroundHandle] == null)
					{
						souls[child.GroundHandle] = child.GroundHandle;
						pending.Add(plasma);
					}
				}
			}
			xw.WriteEndElement();

			foreach (ObjectHandle plasma in pending)
			{
				using (IComposite child = composite.AttachConnector(plasma))
				{
					if (child.KindIdHandle == KernelObjectKindId.Scalar)
					{
						object value = child.Component;
						WriteSoulStart(xw, child, "scalar");
						if (value != null)
						{
							Type type = value.GetType();
							xw.WriteAttributeString("Type", type.Assembly == typeof(object).Assembly ? type.FullName : type.FullName + ", " + type.Assembly.GetName().Name);
							if (value is ObjectHandle) xw.WriteString(((ObjectHandle)value).ToInt64().ToString());
							else if (value is byte[]) xw.WriteString(Convert.ToBase64String((byte[])value));
							else xw.WriteString(Convert.ToString(value, CultureInfo.InvariantCulture));
						}
						xw.WriteEndElement();
					}
					else if (child.KindIdHandle == KernelObjectKindId.Stream)
					{
						WriteSoulStart(xw, child, "stream");
						using (System.IO.Stream stream = Caldezo.Runtime.Stream.FromContainer(composite, plasma))
						{
							MemoryStream bytes = new MemoryStream();
							stream.CopyTo(bytes);
							xw.WriteString(Convert.ToBase64String(bytes.ToArray()));
						}
						xw.WriteEndElement();
					}
					else if (child is NativeWarden)
						ExportComposite((NativeWarden)child, xw, souls);
					else
					{
						WriteSoulStart(xw, child, "warden");
						xw.WriteEndElement();
					}
				}
			}
		}

		static void WriteSoulStart(XmlWriter xw, IComposite composite, string name)
		{
			ObjectHandle kind = composite.KindIdHandle;
			bool known = kind == KernelObjectKindId.Scalar || kind == KernelObjectKindId.Stream || kind == KernelObjectKindId.Warden;
			xw.WriteStartElement(known ? name : "object");
			xw.WriteAttributeString("GroundHandle", composite.GroundHandle.ToInt64().ToString());
			if (!known) xw.WriteAttributeString("Kind", kind.ToInt64().ToString());
			if (composite.TypeIdHandle != ObjectHandle.Null)
				xw.WriteAttributeString("TypeId", composite.TypeIdHandle.ToInt64().ToString());
		}

		/// <summary>
		/// Makes the sector's objects first, so that every later reference to one of them finds it,
		/// then fills them in, then puts in the items found by lookup.
		/// </summary>
		static void ImportComposite(IWorkspace workspace, ObjectHandle sectorHandle, HandleObjectDictionary souls, IDictionary plasmaMap, HandleObjectDictionary objectMap, HandleObjectDictionary map)
		{
			ArrayList opened = new ArrayList();
			ArrayList lookups = new ArrayList();
			try
			{
				using (NativeSector sector = workspace.GetSector() as NativeSector)
				{
					XmlNode nodeSector = (XmlNode)souls[sectorHandle];
					ArrayList items = new ArrayList();
					foreach (XmlNode item in nodeSector.ChildNodes)
					{
						ObjectHandle plasma = ReMapPlasmaHandle(workspace, plasmaMap, item.Attributes["PlasmaHandle"].Value);
						ObjectHandle ground = ObjectHandle.Parse(item.Attributes["GroundHandle"].Value);
						if (objectMap[ground] == null)
							items.Add(OpenItem(workspace, sector, plasma, ground, souls, plasmaMap, objectMap, opened));
						else
							ImportItem(workspace, sector, plasma, ground, souls, plasmaMap, objectMap, opened, lookups);
					}
					foreach (ObjectHandle ground in items)
						ImportSoul(workspace, (IComposite)objectMap[ground], (XmlNode)souls[ground], souls, plasmaMap, objectMap, opened, lookups);

					foreach (object[] lookup in lookups)
					{
						string shandle = (string)lookup[1];
						ObjectHandle plasma = ReMapPlasmaHandle(workspace, plasmaMap, shandle);
						if (plasma == ObjectHandle.Null)
							throw new Exception("Nothing found for PlasmaHandle = '" + shandle + "'");
						XmlAttribute attGround = (XmlAttribute)lookup[2];
						if (attGround == null)
							Caldezo.Integrator.Utilites.EngageConnector((IContainer)lookup[0], plasma);
						else
							ImportItem(workspace, (NativeWarden)lookup[0], plasma, ObjectHandle.Parse(attGround.Value), souls, plasmaMap, objectMap, opened, lookups);
					}
				}
			}
			finally
			{
				foreach (IComposite composite in opened)
					composite.Dispose();
			}
		}

		/// <summary>
		/// Puts the file's object into the warden under the handle: an object already imported is
		/// engaged, an object the warden has already is filled in, any other is made.
		/// </summary>
		static void ImportItem(IWorkspace workspace, NativeWarden container, ObjectHandle plasma, ObjectHandle ground, HandleObjectDictionary souls, IDictionary plasmaMap, HandleObjectDictionary objectMap, ArrayList opened, ArrayList lookups)
		{
			IComposite imported = objectMap[ground] as IComposite;
			if (imported != null)
			{
				if (!container.HasMap(plasma))
					container.EngageConnector(plasma, imported);
				return;
			}
			OpenItem(workspace, container, plasma, ground, souls, plasmaMap, objectMap, opened);
			ImportSoul(workspace, (IComposite)objectMap[ground], (XmlNode)souls[ground], souls, plasmaMap, objectMap, opened, lookups);
		}

		static ObjectHandle OpenItem(IWorkspace workspace, NativeWarden container, ObjectHandle plasma, ObjectHandle ground, HandleObjectDictionary souls, IDictionary plasmaMap, HandleObjectDictionary objectMap, ArrayList opened)
		{
			XmlNode soul = (XmlNode)souls[ground];
			if (soul == null)
				throw new Exception("GroundHandle = '" + ground.ToString() + "' is not in the file");
			bool exists = container.HasMap(plasma);
			if (!exists)
			{
				ObjectHandle kind;
				if (soul.Name == "scalar") kind = KernelObjectKindId.Scalar;
				else if (soul.Name == "stream") kind = KernelObjectKindId.Stream;
				else if (soul.Name == "warden") kind = KernelObjectKindId.Warden;
				else kind = ObjectHandle.Parse(soul.Attributes["Kind"].Value);
				container.Newobj(plasma, kind);
			}
			IComposite composite = container.AttachConnector(plasma);
			opened.Add(composite);
			objectMap[ground] = composite;
			XmlAttribute attTypeId = soul.Attributes["TypeId"];
			if (!exists && attTypeId != null)
				composite.TypeIdHandle = ReMapPlasmaHandle(workspace, plasmaMap, attTypeId.Value);
			if (soul.Name == "stream")
			{
				byte[] bytes = Convert.FromBase64String(soul.InnerText);
				using (System.IO.Stream stream = Caldezo.Runtime.Stream.FromContainer(container, plasma))
				{
					stream.SetLength(0);
					stream.Write(bytes, 0, bytes.Length);
				}
			}
			return ground;
		}

		static void ImportSoul(IWorkspace workspace, IComposite composite, XmlNode soul, HandleObjectDictionary souls, IDictionary plasmaMap, HandleObjectDictionary objectMap, ArrayList opened, ArrayList lookups)
		{
			if (soul.Name == "scalar")
			{
				XmlAttribute attType = soul.Attributes["Type"];
				if (attType != null)
				{
					string text = soul.InnerText;
					if (attType.Value.StartsWith("Caldezo.ObjectHandle"))
						composite.Component = text.Trim().Length == 0 ? null : (object)ReMapPlasmaHandle(workspace, plasmaMap, text.Trim());
					else
					{
						Type type = Type.GetType(attType.Value, true);
						if (type == typeof(string)) composite.Component = text;
						else if (text.Trim().Length == 0) composite.Component = null;
						else if (type == typeof(byte[])) composite.Component = Convert.FromBase64String(text);
						else if (type.IsEnum) composite.Component = Enum.Parse(type, text.Trim());
						else composite.Component = Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
					}
				}
				return;
			}

			NativeWarden container = composite as NativeWarden;
			if (container == null) return;
			foreach (XmlNode item in soul.ChildNodes)
			{
				if (item.NodeType != XmlNodeType.Element) continue;
				string shandle = item.Attributes["PlasmaHandle"].Value;
				XmlAttribute attGround = item.Attributes["GroundHandle"];
				if (shandle.StartsWith("?"))
					lookups.Add(new object[] { container, shandle, attGround });
				else if (attGround == null)
					Caldezo.Integrator.Utilites.EngageConnector(container, ReMapPlasmaHandle(workspace, plasmaMap, shandle));
				else
					ImportItem(workspace, container, ReMapPlasmaHandle(workspace, plasmaMap, shandle), ObjectHandle.Parse(attGround.Value), souls, plasmaMap, objectMap, opened, lookups);
			}
		}

		static CaldezoPrincipal LoadPrincipal(ObjectHandle principalHandle, PrincipalDescriptor principalDescriptor, bool isAuthenticated)
		{
			CaldezoIdentity identity = new CaldezoIdentity(principalHandle, principalDescriptor.Name, principalDescriptor.DisplayName,
				Convert.ToString(principalDescriptor.GetAttributeComponent(Concepts.DescriptionAttribute)), "Caldezo", isAuthenticated);

			ArrayList workgroups = new ArrayList();
			ArrayList privileges = new ArrayList();
			using (NativeWarden vector = principalDescriptor.GetSelectedPrivilegesVector())
				AddEntries(vector, privileges, null);
			using (NativeWarden vector = principalDescriptor.GetSelectedWorkgroupsVector())
				AddEntries(vector, workgroups, privileges);

			return new CaldezoPrincipal(identity,
				(StringAttributeEntry[])workgroups.ToArray(typeof(StringAttributeEntry)),
				(StringAttributeEntry[])privileges.ToArray(typeof(StringAttributeEntry)));
		}

		/// <summary>
		/// One entry (handle, Name) per object of the vector; a workgroup adds its privileges too.
		/// </summary>
		static void AddEntries(NativeWarden vector, ArrayList entries, ArrayList privileges)
		{
			if (vector == null) return;
			foreach (DictionaryEntry de in vector)
			{
				ObjectHandle handle = (ObjectHandle)de.Key;
				using (IComposite item = vector.AttachConnector(handle))
				{
					Caldezo.Reflection.MemberDescriptor member = item.Component as Caldezo.Reflection.MemberDescriptor;
					StringAttributeEntry entry = new StringAttributeEntry(handle, member == null ? null : member.Name);
					if (!entries.Contains(entry)) entries.Add(entry);
					WorkgroupDescriptor workgroup = member as WorkgroupDescriptor;
					if (workgroup != null && privileges != null)
						using (NativeWarden granted = workgroup.GetSelectedPrivilegesVector())
							AddEntries(granted, privileges, null);
				}
			}
		}
	}
}
