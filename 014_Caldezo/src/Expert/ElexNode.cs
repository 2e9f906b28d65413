/*
 * Represents one knowledge-base node component, exposing its description and creating its type-id,
 * precedents and dependents child objects when it is serialized.
 */
using System;
using Caldezo.Integrator;
using Caldezo.Specialized;
using Caldezo.Runtime;

namespace Caldezo.Expert
{
	public class ElexNode:GenericComponent
	{
		public ElexNode()
		{
		}
		#region Properties
		
		public string Description
		{
			get { return Convert.ToString( GetAttributeComponent(Concepts.DescriptionAttribute)); }
			set { SetAttributeComponent(Concepts.DescriptionAttribute, value); }
		}
		#endregion
		/// <summary>
		/// On Serialize, after the base connector is set, it adds a scalar type-id object and two
		/// warden containers for precedents and dependents, releasing the child warden in the
		/// finally block even if a creation throws; Deserialize adds nothing beyond the base call.
		/// </summary>
		protected override void SetConnector(SerializeDirection direction, IConnector connector)
		{
			base.SetConnector (direction, connector);
			switch (direction)
			{
				case SerializeDirection.Deserialize: break;
				case SerializeDirection.Serialize: 
			     NativeWarden childWarden = GetChildComponents() as NativeWarden;
				 try
				 {
					 childWarden.Newobj (Concepts.DefaultTypeIdAttribute,KernelObjectKindId.Scalar);
					 childWarden.Newobj (Elex.Specialized.Concepts.PrecedentsAttribute(this.DomainContext),KernelObjectKindId.Warden);
					 childWarden.Newobj(Elex.Specialized.Concepts.DependentsAttribute(this.DomainContext),KernelObjectKindId.Warden);
				  }
				  finally
				  {
					   if (childWarden!=null  ) childWarden.Dispose();
				  }
					break;
			}
		}
	}
}
