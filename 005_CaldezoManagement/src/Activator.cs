/*
 * Gives the built-in type ids their managed class and kernel kind while the schema is being built,
 * and passes any other id to the base activator.
 */
using System;

using Caldezo.Integrator;
using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Specialized;

namespace Caldezo.Management
{
	/// <summary>
	/// The activator while InitDataBase builds the schema: the built-in type ids are known here,
	/// since their TypeDescriptors do not exist yet.
	/// </summary>
	public class Activator : Caldezo.Integrator.Activator
	{
		public override void CreateInstance(IConnector domain, ObjectHandle typeId, object[] parameters, ref object instance, ref ObjectHandle kernelClass)
		{
			// The defaults are a warden with no managed class; the chain below changes one or both
			// of them.
			Type type = null;
			ObjectHandle kind = KernelObjectKindId.Warden;

			// The descriptor ids get their class as wardens; warden nodes and binding lists stay
			// plain wardens; byte arrays become streams and the listed primitive ids become
			// scalars, none of them with an instance.
			if (typeId == Concepts.TypeDescriptorTypeId) type = typeof(TypeDescriptor);
			else if (typeId == Concepts.AttributeDescriptorTypeId) type = typeof(AttributeDescriptor);
			else if (typeId == Concepts.TableDescriptorTypeId) type = typeof(TableDescriptor);
			else if (typeId == Concepts.MessageDescriptorTypeId) type = typeof(MessageDescriptor);
			else if (typeId == Concepts.FieldDescriptorTypeId) type = typeof(FieldDescriptor);
			else if (typeId == Concepts.GenericComponentTypeId) type = typeof(GenericComponent);
			else if (typeId == Concepts.WardenNodeTypeId || typeId == Concepts.BindingListTypeId) type = null;
			else if (typeId == Concepts.SystemByteArrayTypeId) kind = KernelObjectKindId.Stream;
			else if (typeId == Concepts.ObjectHandleTypeId || typeId == Concepts.SystemStringTypeId
				|| typeId == Concepts.SystemInt16TypeId || typeId == Concepts.SystemInt32TypeId
				|| typeId == Concepts.SystemInt64TypeId || typeId == Concepts.SystemBooleanTypeId
				|| typeId == Concepts.SystemDateTimeTypeId || typeId == Concepts.ScalarNodeTypeId)
				kind = KernelObjectKindId.Scalar;
			else
			{
				// Returning right away keeps the base result from being changed below.
				base.CreateInstance(domain, typeId, parameters, ref instance, ref kernelClass);
				return;
			}

			// Values the caller passed in win: the kind fills only a null kernel class, and an
			// instance is made only when none was given and a class is known.
			if (kernelClass == ObjectHandle.Null) kernelClass = kind;
			if (instance == null && type != null) instance = System.Activator.CreateInstance(type);
		}
	}
}
