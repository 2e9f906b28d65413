/*
 * Describes a CLR type stored as a component: its qualified type name and its kernel object kind
 * are kept as child attributes, and ComponentType turns the name into a Type. The lookup tries
 * Type.GetType first, then an assembly already loaded in the AppDomain whose simple name matches
 * the text after the first comma, then a load by partial name, and last a .dll next to the domain
 * context's file. The resolved Type is cached in the instance. SetConnector creates both child
 * attributes for a new descriptor.
 */
using System;
using Caldezo.Runtime;
using Caldezo.Specialized;

namespace Caldezo.Reflection
{
    public class TypeDescriptor : MemberDescriptor
    {
        public TypeDescriptor() : base() { }

        public string QualifiedTypeName
        {
            get
            {
                // Convert.ToString turns a missing (null) component into an empty string, which
                // ComponentType then rejects.
                return Convert.ToString(this.GetAttributeComponent(Concepts.QualifiedTypeNameAttribute));
            }
            set
            {
                this.SetAttributeComponent(Concepts.QualifiedTypeNameAttribute, value);
            }
        }

        public ObjectHandle KernelObjectKindId
        {
            get
            {
                return (ObjectHandle)this.GetAttributeComponent(Concepts.KernelObjectKindIdAttribute);
            }
            set
            {
                this.SetAttributeComponent(Concepts.KernelObjectKindIdAttribute, value);
            }
        }


        /// <summary>
        /// Cache for ComponentType. It is set on the first lookup that succeeds and is not cleared
        /// when QualifiedTypeName changes; a failed lookup leaves it null, so the next read tries
        /// again.
        /// </summary>
        protected Type m_SystemType;
        public Type ComponentType
        {
            get
            {
                if (m_SystemType == null)
                {
                    string qualifiedName = this.QualifiedTypeName;
                    if (qualifiedName == null || qualifiedName == String.Empty)
                    {
                        throw new ArgumentOutOfRangeException("QualifiedTypeName can't be empty");
                    }

                    m_SystemType = Type.GetType(qualifiedName);
                    if (m_SystemType == null)
                    {
                        // Search for appropriate assembly
                        int commaPos = qualifiedName.IndexOf(',');
                        // Without a comma there is no assembly to search, so the property returns
                        // null. Example: "Shop.Order, ShopModel" splits at the first comma into
                        // type "Shop.Order" and asmName "ShopModel", so any version or culture
                        // parts stay in asmName.
                        if (commaPos >= 0)
                        {
                            string asmName = qualifiedName.Substring(commaPos + 1).Trim();
                            if (asmName == null || asmName == String.Empty)
                            {
                                throw new ArgumentOutOfRangeException("AssemblyName can't be empty");
                            }

                            // Matching uses the simple name only, and the first loaded assembly
                            // with that name wins.
                            System.Reflection.Assembly[] arrayAsm = AppDomain.CurrentDomain.GetAssemblies();
                            System.Reflection.Assembly foundAsm = null;
                            for (int i = 0; i < arrayAsm.Length; i++)
                            {
                                if (asmName == arrayAsm[i].GetName().Name)
                                {
                                    foundAsm = arrayAsm[i];
                                    break;
                                }
                            }

                            if (foundAsm == null)
                            {
                                // Example of the last fallback: with DomainContext.FileName
                                // "data/model.db" and asmName "ShopModel", the file tried is
                                // "data/ShopModel.dll".
                                foundAsm = System.Reflection.Assembly.LoadWithPartialName(asmName);

                                if (foundAsm == null)
                                {
                                    // Attempt to load external assembly
                                    string dir = System.IO.Path.GetDirectoryName(DomainContext.FileName);
                                    string filename = System.IO.Path.Combine(dir, asmName) + ".dll";
                                    if(System.IO.File.Exists(filename))
                                        foundAsm = System.Reflection.Assembly.LoadFrom(filename);
                                }
                                // Reaching here means that all three sources failed, and the
                                // exception names the assembly.
                                if (foundAsm == null)
                                {
                                    throw new System.Exception("Could not find or load assembly '" + asmName + "'");
                                }
                            }

                            string typeName = qualifiedName.Substring(0, commaPos);
                            // Assembly.GetType returns null when the type is absent, so
                            // ComponentType can still be null after the assembly was found.
                            m_SystemType = foundAsm.GetType(typeName);
                        }
                    }
                }
                return m_SystemType;
            }
        }

        protected override void SetConnector(SerializeDirection direction, IConnector connector)
        {
            base.SetConnector(direction, connector);
            if (direction != SerializeDirection.New)
            {
                return;
            }
            NativeWarden vector;
            using (vector = this.GetChildComponents() as NativeWarden)
            {
                // Inside this class KernelObjectKindId means the property, so the runtime type
                // needs its full namespace. These two scalars are the children that
                // QualifiedTypeName and KernelObjectKindId read and write.
                vector.Newobj(Concepts.QualifiedTypeNameAttribute, Caldezo.Runtime.KernelObjectKindId.Scalar);
                vector.Newobj(Concepts.KernelObjectKindIdAttribute, Caldezo.Runtime.KernelObjectKindId.Scalar);
            }
        }

        /// <summary>
        /// Creates the descriptor's connector in the sector under handle, typed by
        /// TypeDescriptorTypeId. The caller owns the returned connector.
        /// </summary>
        public static IConnector Create(NativeSector sector, ObjectHandle handle)
        {
            return sector.CreateConnector(handle, Concepts.TypeDescriptorTypeId);
        }
    }
}
