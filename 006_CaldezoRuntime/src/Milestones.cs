/*
 * Reads a count by attaching a domain object through the connector, reading an int field through a
 * pointer, and detaching the object afterwards.
 */
using ZALBEVIA;

namespace Caldezo.Runtime
{
    internal class Milestones : IMilestones
    {

        private DomainConnector m_DomainConnector;
        internal Milestones(DomainConnector domain)
        {
            this.m_DomainConnector = domain;
        }

        public virtual unsafe int Count
        {

            get
            {
                _s_GCDomain* domain = (_s_GCDomain*)m_DomainConnector.AttachObject();
                try
                {
                    return *(int*)&domain->_N_milestonCount;
                }
                finally
                {
                    // Detaching in finally releases the attached object even when the read throws.
                    m_DomainConnector.DetachObject((_s_root_GenericObject*)domain);
                }
            }
        }
    }
}
