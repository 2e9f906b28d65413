using System;

using Caldezo.Runtime;

namespace Caldezo.Data.Specialized
{
  /// <summary>
  /// A row known by the plasma handle of its object in the view's warden.
  /// </summary>
  public class HandledComponentItemView : ComponentItemView
  {
    protected internal ObjectHandle m_Handle;

    public HandledComponentItemView(SimpleView view, ObjectHandle handle) : base(view)
    {
      m_Handle= handle;
    }

    public override ObjectHandle ObjectHandle { get { return m_Handle; } }

    public override IComposite GetComposite()
    {
      if (m_Handle == ObjectHandle.Null || m_View.m_Components == null) return null;
      return m_View.m_Components.AttachConnector(m_Handle);
    }
  }
}
