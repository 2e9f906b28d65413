using System;

using Caldezo;
using Caldezo.Runtime;

namespace Caldezo.Integrator
{
  public partial class GenericComponent
    : System.ComponentModel.IComponent
  {
    /// <summary>
    /// The component's own connector as a container of its attributes; the caller disposes it.
    /// </summary>
    public IContainer GetChildComponents()
    {
      return this.GetConnector() as IContainer;
    }

    /// <summary>
    /// Makes an empty vector (a warden) under the attribute handle unless the component has one.
    /// </summary>
    public void CreateVector(ObjectHandle handle)
    {
      using (NativeWarden children= this.GetChildComponents() as NativeWarden) {
        if (!children.HasMap(handle)) {
          children.Newobj(handle, KernelObjectKindId.Warden);
        }
      }
    }

    /// <summary>
    /// Called once when the component is shut down, before its connector is released.
    /// </summary>
    protected virtual void OnShutdown()
    {
    }
  }
}
