/*
 * Event data carrying the DomainContext that was opened or closed, passed to DomainOpened and
 * DomainClosed handlers; the context is fixed at construction.
 */
using Caldezo;
using Caldezo.Data;
using Caldezo.Specialized;

using Caldezo.Reflection;
using Caldezo.Collections;
using Caldezo.IO;
using Caldezo.IO.Datagram.Rdbms;
using Caldezo.Runtime;


namespace Caldezo.Integrator
{
  public class DomainContextEventArgs
  {
    private DomainContext m_DomainContext;

    public DomainContextEventArgs(DomainContext domainContext)
    {
      this.m_DomainContext= domainContext;
    }

    public DomainContext DomainContext
    {
      get { return m_DomainContext; }
    }
  }
//namespace  //Caldezo.Integrator
}
