using System;

using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Specialized;

namespace Caldezo.Integrator
{
  /// <summary>
  /// The workspace activator once the schema exists: the type id names a TypeDescriptor, which
  /// gives the kernel kind and, for wardens, the managed component class.
  /// </summary>
  public class Activator : IActivator
  {
    public virtual void CreateInstance(IConnector domain, ObjectHandle typeId, object[] parameters, ref object instance, ref ObjectHandle kernelClass)
    {
      // The descriptor of type descriptors is itself a TypeDescriptor: it can't be read to make one.
      if (typeId == Concepts.TypeDescriptorTypeId) {
        if (instance == null) instance= new TypeDescriptor();
        if (kernelClass == ObjectHandle.Null) kernelClass= KernelObjectKindId.Warden;
        return;
      }
      IWorkspace workspace= domain as IWorkspace;
      if (workspace == null) workspace= domain.Workspace;
      using (IConnector typeAttach= workspace.AttachConnector(typeId)) {
        TypeDescriptor typeDesc= typeAttach == null ? null : typeAttach.Component as TypeDescriptor;
        if (typeDesc == null) return;
        ObjectHandle kind= typeDesc.KernelObjectKindId;
        if (kernelClass == ObjectHandle.Null) kernelClass= kind;
        if (instance == null && kind == KernelObjectKindId.Warden)
          instance= Utilites.CreateInstance(workspace, typeId, parameters);
      }
    }
  }
}
