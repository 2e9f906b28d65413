/*
 * Keeps free-form properties for a DomainContext in a Hashtable. Reading a missing key gives null
 * and writing adds or replaces, so only ContainsProperty tells a stored null from an absent key.
 */
using System.Collections;

namespace Caldezo.Integrator {
public class ContextProperties : IContextProperties
{
  public ContextProperties(DomainContext domainContext) {
    dc = domainContext;
    hashTbl = new Hashtable();
  }

  public object this[object key] {
    get {
      if (!hashTbl.ContainsKey(key)) return null; else 
        return hashTbl[key];
    }
    set {
      if (!hashTbl.ContainsKey(key)) hashTbl.Add(key, value); else
        hashTbl[key] = value;
    }
  }

  public bool ContainsProperty(object key) {
    return hashTbl.ContainsKey(key);
  }

  public DomainContext DomainContext {
    get {
      return dc;
    }
  }

  private Hashtable hashTbl;
  private DomainContext dc;
}
}
