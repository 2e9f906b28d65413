using System;

using Caldezo.Specialized;

namespace Caldezo.Reflection
{
    /// <summary>
    /// Base of the stored descriptors: a component with a Name and a DisplayName attribute.
    /// </summary>
    public class MemberDescriptor : Caldezo.Integrator.GenericComponent
    {
        public MemberDescriptor() : base() { }

        public string Name
        {
            get { return Convert.ToString(this.GetAttributeComponent(Concepts.NameAttribute)); }
            set { this.SetAttributeComponent(Concepts.NameAttribute, value); }
        }

        public string DisplayName
        {
            get { return Convert.ToString(this.GetAttributeComponent(Concepts.DisplayNameAttribute)); }
            set { this.SetAttributeComponent(Concepts.DisplayNameAttribute, value); }
        }
    }
}
