/*
 * Sets up and moves the schema of a Caldezo workspace, and resolves handles against its tables.
 * InitDataBase builds the bootstrap metadata in a fixed order: type descriptors, then attribute
 * descriptors, then the tables that list them, then the row links, then a flush of the savepoints.
 * ExportWorkspace and ImportWorkspace carry a workspace to and from XML, and ReMapPlasmaHandle
 * moves imported handles into the local sequence. A resolver cache keyed per "Table.Field" in a
 * DomainContext's Properties turns field values into row handles, and the Principals table is read
 * the same way to authenticate and load principals.
 */
using System;
using System.Xml;
using System.Collections;
using System.ComponentModel;


using Caldezo;
using Caldezo.Management;
using Caldezo.Data;
using Caldezo.Reflection;
using Caldezo.Collections.Specialized;
using Caldezo.Runtime;
using Caldezo.Specialized;
using Caldezo.Security;
using Caldezo.Integrator;

namespace Caldezo.Management
{
	/// <summary>
	/// Summary description for Utilites.
	/// </summary>
	public sealed partial class Utilites
	{

		/// <summary>
		/// A private constructor means the class is never instantiated, so every member is used
		/// through the type.
		/// </summary>
		private Utilites()
		{
		}

		/// <summary>
		/// Returns the first non-null argument, scanning from left to right. With no arguments, or
		/// with only nulls, the result stays null; for (null, "a", "b") the loop stops at "a".
		/// </summary>
		public static object Coalesce( params object[] values )
		{
			object result = null;
			for (int i=0; i<values.Length; ++i)
			{
				result = values[i];
				if (result != null)
					break;
			}

			return result;
		}


		/// <summary>
		/// Attaches the object at handle through container and engages it into view as a row. The
		/// composite is disposed as soon as the engage call returns.
		/// </summary>
		private static void EngageHelper(SimpleView view,  IContainer container, ObjectHandle handle)
		{
			using (IComposite item = container.AttachConnector(handle))
			{	view.EngageConnector(handle, item);}
		}


		/// <summary>
		/// Creates a TypeDescriptor object at the given handle and sets its CLR type name and
		/// kernel kind. The connector is disposed when the block ends, so nothing stays attached.
		/// </summary>
		public static void InitTypeDescriptor(NativeSector sector,  ObjectHandle nativeHandleTypeId, string QualifiedTypeName, ObjectHandle KernelObjectKindId)
		{
			using (IConnector connector = Caldezo.Reflection.TypeDescriptor.Create(sector, nativeHandleTypeId))
			{
				Caldezo.Reflection.TypeDescriptor typeDescriptor = (Caldezo.Reflection.TypeDescriptor)connector.Component;
				typeDescriptor.QualifiedTypeName = QualifiedTypeName;
				typeDescriptor.KernelObjectKindId = KernelObjectKindId;
			}
		}


		/// <summary>
		/// Creates an AttributeDescriptor at the given handle. A null Name or DisplayName leaves
		/// that property unset; InitDataBase relies on this for its first three attributes, which
		/// it names afterwards.
		/// </summary>
		public static void InitAttributeDescriptor(NativeSector sector,  ObjectHandle nativeHandleAttributeId,  string Name, string DisplayName, ObjectHandle nativeHandleTypeId)
		{
			using (IConnector connector = AttributeDescriptor.CreateInstance(sector, nativeHandleAttributeId))
			{
				AttributeDescriptor attributeDescriptor = (AttributeDescriptor)connector.Component;
				if (Name!=null)
					attributeDescriptor.Name = Name;
				if (DisplayName!=null)
					attributeDescriptor.DisplayName = DisplayName;
				attributeDescriptor.AttributeTypeIdHandle = nativeHandleTypeId;
			}
		}


		/// <summary>
		/// Attaches an attribute descriptor that already exists rather than creating one. It
		/// assigns Name and DisplayName unconditionally, null included, so it may only follow
		/// InitAttributeDescriptor for the same handle.
		/// </summary>
		public static void PrepAttributeDescriptor(NativeSector sector,  ObjectHandle nativeHandleAttributeId,  string Name, string DisplayName)
		{
			using (IConnector connector = sector.AttachConnector(nativeHandleAttributeId))
			{
				AttributeDescriptor attributeDescriptor = (AttributeDescriptor)connector.Component;
				attributeDescriptor.Name = Name;
				attributeDescriptor.DisplayName = DisplayName;
			}
		}


		/// <summary>
		/// Creates a table whose columns are the given attribute handles, then sets its names and
		/// the type of component it holds. Rows are not engaged here.
		/// </summary>
		public static void InitTableDescriptor(NativeSector sector,  ObjectHandle nativeHandleTableId,  string Name, string DisplayName, ObjectHandle nativeHandleComponentTypeId, ObjectHandle[] attributes)
		{
			using (IConnector connector = TableDescriptor.CreateTable(sector, nativeHandleTableId, attributes))
			{
				TableDescriptor table = (TableDescriptor)connector.Component;
				table.Name = Name;
				table.DisplayName = DisplayName;
				table.ComponentTypeIdHandle = nativeHandleComponentTypeId;
			}
		}


		/// <summary>
		/// Called on a fresh workspace. Every handle referenced below has to be created before it
		/// is used as an attribute type, a column or a row.
		/// </summary>
		public static void InitDataBase(IWorkspace domain)
		{
			using (NativeSector sector = domain.GetSector() as NativeSector)
			{
				// New objects take handles from the sequence: it starts past the system handles.
				if (((IComparable)sector.CurrSequence).CompareTo(Concepts.FirstUserHandle) < 0)
					sector.CurrSequence = Concepts.FirstUserHandle;
				// Each of the 18 type descriptors created here is later engaged as a row of the
				// Types table. DomainContext is given ObjectHandle.Null as its kind.
				InitTypeDescriptor(sector, Concepts.ObjectHandleTypeId, "Caldezo.ObjectHandle, Caldezo.Typedef", KernelObjectKindId.Scalar);
				InitTypeDescriptor(sector, Concepts.SystemStringTypeId, "System.String", KernelObjectKindId.Scalar);
				InitTypeDescriptor(sector, Concepts.SystemInt16TypeId, "System.Int16", KernelObjectKindId.Scalar);
				InitTypeDescriptor(sector, Concepts.SystemInt32TypeId, "System.Int32", KernelObjectKindId.Scalar);
				InitTypeDescriptor(sector, Concepts.SystemInt64TypeId, "System.Int64", KernelObjectKindId.Scalar);
				InitTypeDescriptor(sector, Concepts.WardenNodeTypeId, "System.Object", KernelObjectKindId.Warden);
				InitTypeDescriptor(sector, Concepts.ScalarNodeTypeId, "System.Object", KernelObjectKindId.Scalar);
				InitTypeDescriptor(sector, Concepts.SystemBooleanTypeId, "System.Boolean", KernelObjectKindId.Scalar);
				InitTypeDescriptor(sector, Concepts.SystemDateTimeTypeId, "System.DateTime", KernelObjectKindId.Scalar);
				InitTypeDescriptor(sector, Concepts.TypeDescriptorTypeId, "Caldezo.Reflection.TypeDescriptor, Caldezo.Integrator", KernelObjectKindId.Warden);
				InitTypeDescriptor(sector, Concepts.AttributeDescriptorTypeId, "Caldezo.Reflection.AttributeDescriptor, Caldezo.Integrator", KernelObjectKindId.Warden);
				InitTypeDescriptor(sector, Concepts.TableDescriptorTypeId, "Caldezo.Reflection.TableDescriptor, Caldezo.Integrator", KernelObjectKindId.Warden);
				InitTypeDescriptor(sector, Concepts.MessageDescriptorTypeId, "Caldezo.Reflection.MessageDescriptor, Caldezo.Integrator", KernelObjectKindId.Warden);
				InitTypeDescriptor(sector, Concepts.BindingListTypeId, "System.ComponentModel.IBindingList, System", KernelObjectKindId.Warden);
				InitTypeDescriptor(sector, Concepts.FieldDescriptorTypeId, "Caldezo.Reflection.FieldDescriptor, Caldezo.Integrator", KernelObjectKindId.Warden);
				InitTypeDescriptor(sector, Concepts.GenericComponentTypeId, "Caldezo.Integrator.GenericComponent, Caldezo.Integrator", KernelObjectKindId.Warden);
				InitTypeDescriptor(sector, Concepts.DomainContextTypeId, "Caldezo.Integrator.DomainContext, Caldezo.Integrator", ObjectHandle.Null);
				InitTypeDescriptor(sector, Concepts.SystemByteArrayTypeId, "System.Byte[]", KernelObjectKindId.Stream);

				// PlasmaHandle, Name and DisplayName are first created without names, then named
				// by PrepAttributeDescriptor. Every attribute after them is named as it is
				// created.
				InitAttributeDescriptor(sector, Concepts.PlasmaHandleAttribute, null, null, Concepts.ObjectHandleTypeId);
				InitAttributeDescriptor(sector, Concepts.NameAttribute, null, null, Concepts.SystemStringTypeId);
				InitAttributeDescriptor(sector, Concepts.DisplayNameAttribute, null, null, Concepts.SystemStringTypeId);
                PrepAttributeDescriptor(sector, Concepts.PlasmaHandleAttribute, KnownNames.ObjectHandle, "Object Handle");
                PrepAttributeDescriptor(sector, Concepts.NameAttribute, "Name", "Name");
                PrepAttributeDescriptor(sector, Concepts.DisplayNameAttribute, "DisplayName", "DisplayName");
				InitAttributeDescriptor(sector, Concepts.DescriptionAttribute, "Description", "Description", Concepts.SystemStringTypeId);

				InitAttributeDescriptor(sector, Concepts.GroundHandleAttribute, "GroundHandle", "Ground handle", Concepts.ObjectHandleTypeId);
				InitAttributeDescriptor(sector, Concepts.KindIdHandleAttribute, "KindIdHandle", "KindId handle", Concepts.ObjectHandleTypeId);
				InitAttributeDescriptor(sector, Concepts.TypeIdHandleAttribute, "TypeIdHandle", "TypeId handle", Concepts.ObjectHandleTypeId);
				InitAttributeDescriptor(sector, Concepts.DefaultTypeIdAttribute, "DefaultTypeId", "Default TypeId handle", Concepts.ObjectHandleTypeId);

				InitAttributeDescriptor(sector, Concepts.QualifiedTypeNameAttribute, "QualifiedTypeName", "Qualified Type Name", Concepts.SystemStringTypeId);
				InitAttributeDescriptor(sector, Concepts.KernelObjectKindIdAttribute, "KernelObjectClass", "Kernel Object KindId", Concepts.ObjectHandleTypeId);
				InitAttributeDescriptor(sector, Concepts.SelectedAttributesAttribute, "SelectedAttributes", "Selected Attributes", Concepts.BindingListTypeId);
				InitAttributeDescriptor(sector, Concepts.SelectedComponentsAttribute, "SelectedComponents", "Selected Components", Concepts.BindingListTypeId);

				InitAttributeDescriptor(sector, Concepts.PrecedentTableIdAttribute, "PrecedentTableId", "Precedent Table Id", Concepts.ObjectHandleTypeId);
				InitAttributeDescriptor(sector, Concepts.DependentFieldIdAttribute, "DependentFieldId", "Dependent Field Id", Concepts.ObjectHandleTypeId);
				InitAttributeDescriptor(sector, Concepts.DisplayFieldIdAttribute, "DisplayFieldId", "Display Field Id", Concepts.ObjectHandleTypeId);
				InitAttributeDescriptor(sector, Concepts.DerivedFlagAttribute, "Derived", "Derived", Concepts.SystemBooleanTypeId);
				InitAttributeDescriptor(sector, Concepts.ReadOnlyAttribute, "ReadOnly", "ReadOnly", Concepts.SystemBooleanTypeId);


				// The Attributes table has six columns, but all 17 attribute descriptors created
				// above are engaged into it as rows.
				using (IConnector connector = TableDescriptor.CreateTable(sector, Concepts.AttributesTableId, new ObjectHandle[] {
					 Concepts.PlasmaHandleAttribute,
					 Concepts.TypeIdHandleAttribute,
					 Concepts.NameAttribute,
					 Concepts.DisplayNameAttribute,
					 Concepts.DescriptionAttribute,
					 Concepts.DefaultTypeIdAttribute}))
				{
					TableDescriptor table = connector.Component as TableDescriptor;
					table.Name = "Attributes";
					table.DisplayName = "Attributes";
					table.ComponentTypeIdHandle = Concepts.AttributeDescriptorTypeId;

					// The view is disposed after the rows are engaged, and the table connector is
					// disposed after that.
					using (TableView view = table.GetTableView())
					{
						EngageHelper(view, sector, Concepts.PlasmaHandleAttribute);
						EngageHelper(view, sector, Concepts.TypeIdHandleAttribute);
						EngageHelper(view, sector, Concepts.NameAttribute);
						EngageHelper(view, sector, Concepts.DisplayNameAttribute);
						EngageHelper(view, sector, Concepts.DescriptionAttribute);
						EngageHelper(view, sector, Concepts.DefaultTypeIdAttribute);
						EngageHelper(view, sector, Concepts.QualifiedTypeNameAttribute);
						EngageHelper(view, sector, Concepts.KernelObjectKindIdAttribute);
						EngageHelper(view, sector, Concepts.SelectedAttributesAttribute);
						EngageHelper(view, sector, Concepts.SelectedComponentsAttribute);
						EngageHelper(view, sector, Concepts.PrecedentTableIdAttribute);
						EngageHelper(view, sector, Concepts.DependentFieldIdAttribute);
						EngageHelper(view, sector, Concepts.DisplayFieldIdAttribute);
						EngageHelper(view, sector, Concepts.DerivedFlagAttribute);
						EngageHelper(view, sector, Concepts.GroundHandleAttribute);
						EngageHelper(view, sector, Concepts.KindIdHandleAttribute);
						EngageHelper(view, sector, Concepts.ReadOnlyAttribute);
					}
				}

				// The Types table gets seven columns, including QualifiedTypeName and the kernel
				// kind. Each of the 18 type descriptors becomes one of its rows.
				using (IConnector connector = TableDescriptor.CreateTable(sector, Concepts.TypesTableId, new ObjectHandle[] {
					Concepts.PlasmaHandleAttribute,
					Concepts.TypeIdHandleAttribute,
					Concepts.NameAttribute,
					Concepts.DisplayNameAttribute,
					Concepts.DescriptionAttribute,
					Concepts.QualifiedTypeNameAttribute,
					Concepts.KernelObjectKindIdAttribute
					}))
				{
					TableDescriptor table = connector.Component as TableDescriptor;
					table.Name = "Types";
					table.DisplayName = "Types";
					table.ComponentTypeIdHandle = Concepts.TypeDescriptorTypeId;

					using (TableView view = table.GetTableView())
					{

						EngageHelper(view, sector, Concepts.ObjectHandleTypeId);


						EngageHelper(view, sector, Concepts.ScalarNodeTypeId);
						EngageHelper(view, sector, Concepts.WardenNodeTypeId);
						EngageHelper(view, sector, Concepts.SystemStringTypeId);
						EngageHelper(view, sector, Concepts.SystemInt16TypeId);
						EngageHelper(view, sector, Concepts.SystemInt32TypeId);
						EngageHelper(view, sector, Concepts.SystemInt64TypeId);
						EngageHelper(view, sector, Concepts.SystemBooleanTypeId);
						EngageHelper(view, sector, Concepts.SystemDateTimeTypeId);
						EngageHelper(view, sector, Concepts.TypeDescriptorTypeId);
						EngageHelper(view, sector, Concepts.AttributeDescriptorTypeId);
						EngageHelper(view, sector, Concepts.TableDescriptorTypeId);
						EngageHelper(view, sector, Concepts.MessageDescriptorTypeId);
						EngageHelper(view, sector, Concepts.BindingListTypeId);
						EngageHelper(view, sector, Concepts.FieldDescriptorTypeId);
						EngageHelper(view, sector, Concepts.GenericComponentTypeId);
						EngageHelper(view, sector, Concepts.DomainContextTypeId);
						EngageHelper(view, sector, Concepts.SystemByteArrayTypeId);

					}
				}

				// The Messages and Fields tables are created with columns only. This method
				// engages no rows into them.
				InitTableDescriptor(sector, Concepts.MessagesTableId,  "Messages",  "Messages", Concepts.MessageDescriptorTypeId, new ObjectHandle[] { Concepts.PlasmaHandleAttribute,
					Concepts.TypeIdHandleAttribute,
					Concepts.NameAttribute,
					Concepts.DisplayNameAttribute,
					Concepts.DescriptionAttribute
					});

				InitTableDescriptor(sector, Concepts.FieldsTableId,  "Fields",  "Fields", Concepts.FieldDescriptorTypeId, new ObjectHandle[] { Concepts.PlasmaHandleAttribute,
					Concepts.TypeIdHandleAttribute,
					Concepts.DependentFieldIdAttribute,
					Concepts.PrecedentTableIdAttribute,
					Concepts.DerivedFlagAttribute
					});


				InitTableDescriptor(sector, Concepts.TablesTableId,  "Tables",  "Tables", Concepts.TableDescriptorTypeId, new ObjectHandle[] { Concepts.PlasmaHandleAttribute,
					Concepts.TypeIdHandleAttribute,
					Concepts.NameAttribute,
					Concepts.DisplayNameAttribute,
					Concepts.DescriptionAttribute,
					Concepts.DefaultTypeIdAttribute,
					Concepts.DisplayFieldIdAttribute,
					Concepts.SelectedAttributesAttribute,
					Concepts.SelectedComponentsAttribute
					});



				// Tables is the last of the five tables to be created, so only now can it be
				// attached and filled with a row for each table, itself included.
				using (IConnector connector = sector.AttachConnector(Concepts.TablesTableId))
				{
					TableDescriptor table = connector.Component as TableDescriptor;

					using (TableView view = table.GetTableView())
					{
						EngageHelper(view, sector, Concepts.TypesTableId);
						EngageHelper(view, sector, Concepts.TablesTableId);
						EngageHelper(view, sector, Concepts.FieldsTableId);
						EngageHelper(view, sector, Concepts.AttributesTableId);
						EngageHelper(view, sector, Concepts.MessagesTableId);
					}
				}



				// Creates a warden object whose single engaged member is the PlasmaHandle
				// attribute descriptor.
				sector.Newobj(Concepts.SingleObjectHandleVectorId, KernelObjectKindId.Warden);
				using (IContainer singleObjectHandle = sector.AttachConnector(Concepts.SingleObjectHandleVectorId) as IContainer)
				{
					using (IComposite item = sector.AttachConnector(Concepts.PlasmaHandleAttribute))
						singleObjectHandle.EngageConnector(Concepts.PlasmaHandleAttribute, item);
				}

			}


			// Runs after the sector's using block has disposed it, so every change made above is
			// flushed together.
			domain.Savepoints.Flush();

		}

		#region Database Export/Import methodology

		/// <summary>
		/// Writes a document whose doctype is vnpidb, with one workspace element carrying the
		/// current sequence and the sector's ground handle as Int64 strings. The writer is flushed
		/// but not closed, so the caller still owns it.
		/// </summary>
		public static void ExportWorkspace(IWorkspace workspace, XmlWriter xw)
		{

			xw.WriteStartDocument(false);
			xw.WriteDocType("vnpidb", null, null, null);


			using (NativeSector sector = workspace.GetSector() as NativeSector)
			{
				xw.WriteStartElement("workspace");
					xw.WriteAttributeString("sequence", sector.CurrSequence.ToInt64().ToString());
					xw.WriteAttributeString("SectorGround", sector.GroundHandle.ToInt64().ToString());

					// The dictionary starts empty and is passed to ExportComposite, which writes
					// the sector's contents inside the workspace element.
					HandleObjectDictionary souls = new HandleObjectDictionary();

					ExportComposite(sector, xw, souls);

				xw.WriteEndElement();
			}


			xw.WriteEndDocument();
			xw.Flush();
		}


		/// <summary>
		/// Reads a workspace element produced by ExportWorkspace. The first pass indexes every
		/// child node by its GroundHandle. The sector node is then found through SectorGround, and
		/// its children map each PlasmaHandle to a ground handle. ImportComposite receives all of
		/// these maps.
		/// </summary>
		private static void ImportWorkspace(IWorkspace workspace,  XmlNode root, IDictionary plasmaMap)
		{

			HandleObjectDictionary objectMap = new HandleObjectDictionary();
			HandleObjectDictionary souls = new HandleObjectDictionary();
			HandleObjectDictionary map = new HandleObjectDictionary();

			foreach (XmlNode node in root.ChildNodes)
			{
				XmlAttribute attNodeGround = node.Attributes["GroundHandle"];
				ObjectHandle nodeGround = ObjectHandle.Parse(attNodeGround.Value);
				// Two nodes that share a GroundHandle stop the import before anything is written
				// to the workspace.
				if (souls[nodeGround] != null)
					throw new Exception("GroundHandle = '"+nodeGround.ToString()+"' is duplicated");
				souls[nodeGround] = node;
			}

			ObjectHandle sectorHandle = ObjectHandle.Parse(root.Attributes["SectorGround"].Value);
			XmlNode nodeSector = (XmlNode)souls[sectorHandle];


			foreach (XmlNode item in nodeSector.ChildNodes)
			{
				XmlAttribute attGround = item.Attributes["GroundHandle"];
				XmlAttribute attPlasmaHandle = item.Attributes["PlasmaHandle"];
				// A leading '#' is removed before parsing, so "#42" and "42" give the same key,
				// and both count as the same entry in the duplicate check.
				ObjectHandle plasmaHandle = ObjectHandle.Parse(attPlasmaHandle.Value.TrimStart('#'));
				ObjectHandle ground = ObjectHandle.Parse(attGround.Value);
				if (map[plasmaHandle] != null)
					throw new Exception("PlasmaHandle = '"+plasmaHandle.ToString()+"' is duplicated");
				map[plasmaHandle] = ground;
			}

			using (NativeSector sector = workspace.GetSector() as NativeSector)
			{
				// Only raised: handles already given out in this database must not come again.
				ObjectHandle sequence = new ObjectHandle(Convert.ToInt64(root.Attributes["sequence"].Value));
				// The sequence is copied only when plasmaMap is null. When handles are remapped,
				// new ones come from NextSequence instead.
				if (plasmaMap == null && ((IComparable)sector.CurrSequence).CompareTo(sequence) < 0)
					sector.CurrSequence = sequence;
				// Maps the sector's ground handle in the file to the local sector's ground, so
				// sector children are attached under the local sector.
				objectMap[sectorHandle] = sector.GroundHandle;
			}

			ImportComposite(workspace, sectorHandle, souls, plasmaMap, objectMap, map);

		}



		public static void ImportDatabase(IWorkspace workspace, XmlReader xr)
		{
			// Passes a null plasmaMap, so handles are kept exactly as they are written in the
			// source.
			ImportDatabase(workspace, xr, null);
		}


		/// <summary>
		/// shandle must be non-empty, because its first character selects the form. '#' marks a
		/// literal handle that is never remapped. '?' marks a lookup. Any other string is a handle
		/// that is remapped when plasmaMap is given.
		/// </summary>
		public static ObjectHandle ReMapPlasmaHandle(IWorkspace workspace, IDictionary plasmaMap, string shandle)
		{
			ObjectHandle handle;

			if (shandle[0] == '#')
			{
				handle = ObjectHandle.Parse(shandle.Substring(1));
				return handle;
			}

			if (shandle[0] == '?')
			{
				// Parses Table.Property='value'. Take "?Types.Name='System.String'": str is
				// "Types.Name='System.String'", the indexes are 5, 10 and 11, and the last quote
				// closes the value. That gives tableName "Types", propertyName "Name" and value
				// "System.String". The table name is cut at the first '.', so it cannot contain
				// one.
				string str = shandle.Substring(1);
				int index1 = str.IndexOf('.');
				int index2 = str.IndexOf('=', index1+1);
				int index3 = str.IndexOf('\'', index2+1);
				int index4 = str.IndexOf('\'', index3+1);
				string tableName = str.Substring(0, index1);
				string propertyName = str.Substring(index1+1, index2-index1-1);
				string value = str.Substring(index3+1, index4-index3-1);

				using (IConnector connector = DomainContext.FromConnector(workspace).GetTable(tableName))
					using (TableView view = (connector.Component as TableDescriptor).GetTableView())
				{
					PropertyDescriptor pd = view.GetItemProperties(null)[propertyName];
					// When no row matches, this returns ObjectHandle.Null.
					handle = FindHandle(view, pd, value);
					return handle;
				}
			}

			//this is the local one
			handle = ObjectHandle.Parse(shandle);
			if (plasmaMap == null)
				return handle;

			// Handles below FirstUserHandle belong to the system and keep their value in every
			// workspace.
			if (((IComparable)handle).CompareTo(Concepts.FirstUserHandle) < 0)
				return handle;


			if (plasmaMap.Contains(handle))
				return (ObjectHandle)plasmaMap[handle];

			//so the handle is not found

			ObjectHandle plasmaHandle = workspace.NextSequence();

			plasmaMap.Add(handle, plasmaHandle);

			return plasmaHandle;

		}
		#endregion Database Export/Import methodology




		/// <summary>
		/// Groups the table and field names with the component and attribute handles and the
		/// attribute's ground string, kept as text.
		/// </summary>
		private class VectorLateBinding
		{
			public string TableName;
			public string FieldName;
			public ObjectHandle ComponentPlasma;
			public ObjectHandle AttributePlasma;
			public string AttributeGround;
		} //class VectorLateBinding


		/// <summary>
		/// Returns null when the table is missing or its component is not a TableDescriptor. The
		/// table connector is disposed on return, and the returned view belongs to the caller, who
		/// disposes it.
		/// </summary>
		public static TableView GetView(DomainContext domainContext, string tableName)
		{
			using (IConnector table = domainContext.GetTable(tableName))
			{
				if (table == null)
					return null;
				TableDescriptor td = table.Component as TableDescriptor;
				return td==null? null: td.GetTableView();
			}
		}

		/// <summary>
		/// Maps each "Table.Field" string to an object that serves as the key into a
		/// DomainContext's Properties, so every context keeps its own resolver under the same key.
		/// It is created the first time GetResolverKey runs.
		/// </summary>
		private static Hashtable m_ResolverHashTable = null;


		#region Resolvers
		/// <summary>
		/// Looks up the handle of the row whose field equals value. The table is scanned once per
		/// context and field, and later calls read the cached Hashtable. A value that is not found
		/// gives ObjectHandle.Null.
		/// </summary>
		public static ObjectHandle ResolveHandle(DomainContext context, string TableName, string FieldName, object value)
		{
			object resolverKey = GetResolverKey(TableName, FieldName);


			Hashtable resolver = context.Properties[resolverKey] as Hashtable;

			if (resolver == null)
			{
				resolver = new Hashtable();

				RefreshResolver(resolver, context, TableName, FieldName);

				context.Properties[resolverKey] = resolver;
			}

			object handle = resolver[value];
			if (handle == null)
				return ObjectHandle.Null;
			return (ObjectHandle)handle;
		}

		/// <summary>
		/// The same table and field always give back the same key object, which keeps the cache
		/// entry in context.Properties reachable.
		/// </summary>
		static object GetResolverKey(string TableName, string FieldName)
		{
			if (m_ResolverHashTable == null)
				m_ResolverHashTable = new Hashtable();
			string key = TableName+"."+FieldName;
			object resolverKey;
			if (m_ResolverHashTable.ContainsKey(key))
				resolverKey = m_ResolverHashTable[key];
			else
			{
				resolverKey = new object();
				m_ResolverHashTable[key] = resolverKey;
			}
			return resolverKey;
		}

		/// <summary>
		/// Adds a value-to-handle entry for each row whose field is non-null. When two rows share a
		/// value, the later index overwrites the earlier one. The resolver is not cleared first, so
		/// callers pass a new Hashtable.
		/// </summary>
		static void RefreshResolver(Hashtable resolver, DomainContext context, string TableName, string FieldName)
		{

			using (TableView table = GetView(context, TableName))
			{
				// A missing table or field resolves nothing.
				PropertyDescriptor pd = table == null ? null : table.GetItemProperties(null)[FieldName];
				for (int index=0; pd != null && index<table.Count; ++index)
				{
					object value = pd.GetValue(table[index]);
					if (value != null)
						resolver[value] = table[index].ObjectHandle;
				}
			}

		}


		/// <summary>
		/// Updates the cache for one row after its field changes. With no cache yet, a full scan is
		/// made and the method returns, since the scan already covers the row.
		/// </summary>
		public static void RefreshHandle(DomainContext context, string TableName, string FieldName, ObjectHandle handle)
		{

			object resolverKey = GetResolverKey(TableName, FieldName);

			Hashtable resolver = context.Properties[resolverKey] as Hashtable;
			if (resolver == null)
			{
				resolver = new Hashtable();

				RefreshResolver(resolver, context, TableName, FieldName);

				context.Properties[resolverKey] = resolver;

				return;
			}

			// Adds or overwrites only the entry under the row's current value, and only when the
			// row is in the table. Entries under earlier values stay as they are; RefreshHandles
			// rebuilds everything.
			using (TableView table = GetView(context, TableName))
			{

				if (table.ContainsObject(handle))
				{
					PropertyDescriptor pd = table.GetItemProperties(null)[FieldName];

					ComponentItemView itemView = table.CreateItemViewByObjectHandle(handle);
					object valueNew = pd.GetValue(itemView);
					resolver[valueNew] = handle;
				}
			}
		}


		/// <summary>
		/// Rescans the whole table into a new Hashtable and replaces any cache for this context and
		/// field.
		/// </summary>
		public static void RefreshHandles(DomainContext context, string TableName, string FieldName)
		{

			object resolverKey = GetResolverKey(TableName, FieldName);

			Hashtable resolver = new Hashtable();
			RefreshResolver(resolver, context, TableName, FieldName);

			context.Properties[resolverKey] = resolver;
		}

		/// <summary>
		/// view.Find returns a row position, and a negative one means no row matched, which gives
		/// ObjectHandle.Null.
		/// </summary>
		public static ObjectHandle FindHandle(TableView view, PropertyDescriptor prp, string value)
		{
			int position = view.Find(prp, value);
			if (position>=0)
				return view[position].ObjectHandle;
			return ObjectHandle.Null;
		}
		#endregion Resolvers







		/// <summary>
		/// Finds a principal by Name in the Principals table and compares the stored password with
		/// the given one as an exact string match. Every failed step, from a missing table to a
		/// mismatch, returns null instead of throwing.
		/// </summary>
		public static CaldezoPrincipal Authenticate(DomainContext context, string name, string password)
		{
			using (TableView principals = GetView(context, "Principals"))
			{
				if (principals == null)
					return null;

				PropertyDescriptor prpName = principals.GetItemProperties(null)["Name"];
				ObjectHandle handle = FindHandle(principals, prpName, name);
				if (handle == ObjectHandle.Null)
					return null;
				ComponentItemView componentItemView = principals.CreateItemViewByObjectHandle(handle);
				using (IComposite principalComposite  = componentItemView.GetComposite())
				{
					if (principalComposite == null)
						return null;

					Caldezo.Management.Security.Reflection.PrincipalDescriptor principalDescriptor = principalComposite.Component as Caldezo.Management.Security.Reflection.PrincipalDescriptor;
					if (principalDescriptor == null)
						return null;
					if (principalDescriptor.Password != password)
						return null;

					return LoadPrincipal(handle, principalDescriptor, true);
				}
			}
		}

		/// <summary>
		/// Builds a principal from a known handle without checking a password, passing
		/// isAuthenticated through unchanged. A null handle, a missing table, a missing composite
		/// or a component of the wrong type all give null.
		/// </summary>
		public static CaldezoPrincipal LoadPrincipal(DomainContext context, ObjectHandle principalHandle, bool isAuthenticated)
		{
			if (principalHandle == ObjectHandle.Null)
				return null;

			using (TableView principals = GetView(context, "Principals"))
			{
				if (principals == null)
					return null;

				ComponentItemView componentItemView = principals.CreateItemViewByObjectHandle(principalHandle);
				using (IComposite principalComposite  = componentItemView.GetComposite())
				{
					if (principalComposite == null)
						return null;

					Caldezo.Management.Security.Reflection.PrincipalDescriptor principalDescriptor = principalComposite.Component as Caldezo.Management.Security.Reflection.PrincipalDescriptor;
					if (principalDescriptor == null)
						return null;

					return LoadPrincipal(principalHandle, principalDescriptor, isAuthenticated);
				}
			}
		}


	} //class Utilites


} //Namespace
