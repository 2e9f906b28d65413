/*
 * Builds and runs a rule network. RefreshCache indexes the ElexNodes rows by description and
 * creates or reopens the layer object. Compile turns rule text into kernel objects linked through
 * precedent and dependent streams, and Calculate and the value methods drive that layer.
 * RefreshCache must run first, because the other methods read the index, view and layer handle it
 * sets.
 */
using System;
using System.Collections;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Specialized;
using Caldezo.Runtime;

namespace Caldezo.Expert {

	public class KnowledgeBase:GenericComponent
	{
		/// <summary>
		/// Void until RefreshCache creates or reloads the layer; Compile, Calculate and the value
		/// methods attach to it.
		/// </summary>
		private ObjectHandle layerHandle=ObjectHandle.Void;
		/// <summary>
		/// Maps a Description string to its ElexNodes row; it is null until RefreshCache runs,
		/// which GetNode depends on.
		/// </summary>
		private Hashtable m_StringsIndex = null;
		private Caldezo.Data.TableView m_vwvElexNodes = null;
		
		public KnowledgeBase()
		{
		}
		/// <summary>
		/// On an explicit dispose it releases the view and shuts down the domain context before the
		/// base cleanup; on finalization only the base cleanup runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_vwvElexNodes != null)
				{
					m_vwvElexNodes.Dispose();
					m_vwvElexNodes = null;
				}
				DomainContext.Shutdown();
			}
			base.Dispose (disposing);
		}
		public ObjectHandle ExpertNeuronHandle
		{
			get {return layerHandle;}
		}
		public Caldezo.Data.TableView ElexNodesView
		{
			get {return m_vwvElexNodes;}
		}
		/// <summary>
		/// Rebuilds the index from a fresh ElexNodes view, where the first row in view order wins
		/// if two rows share a description. The "LAYER.00" row is added if missing, and a handle
		/// already stored in it is reused.
		/// </summary>
		public void	RefreshCache()
		{
			m_StringsIndex = new Hashtable();

			if (m_vwvElexNodes != null) {	m_vwvElexNodes.Dispose();  m_vwvElexNodes= null;}
			m_vwvElexNodes = Management.Utilites.GetView(this.DomainContext, "ElexNodes");
					
			for (int i=0;i<m_vwvElexNodes.Count;i++)
			{
				ComponentItemView node = m_vwvElexNodes[i];
				string text = Convert.ToString(node[Caldezo.Specialized.KnownNames.Description]);
				if (!m_StringsIndex.ContainsKey(text) )
				{
					m_StringsIndex.Add(text,node);
				}
			}
			ComponentItemView mainNode = GetNode("LAYER.00");
			layerHandle = CreateLayer(mainNode);
		}
	
		/// <summary>
		/// Returns the indexed row for a description, or adds and indexes a new row with it, so
		/// each description maps to one row until the next refresh.
		/// </summary>
		private ComponentItemView GetNode(string description)
		{
			if ( m_StringsIndex.ContainsKey(description))
			{
				return m_StringsIndex[description] as ComponentItemView;
			}
			ComponentItemView newNode = m_vwvElexNodes.AddNew();
			newNode[KnownNames.Description] = description;
			m_StringsIndex.Add(description,newNode);
			return newNode;
		}
		
		/// <summary>
		/// Appends each handle at the current end of the other object's stream, so the link is
		/// recorded on both sides; calling it twice for one pair records the pair twice.
		/// </summary>
		private void LinkNN(ObjectHandle precedent, ObjectHandle dependent)
		{
			using (NativeWarden preWarden = DomainContext.AttachConnector(precedent) as NativeWarden)
			{
				using (NativeWarden depWarden = DomainContext.AttachConnector(dependent) as NativeWarden)
				{
					long length = preWarden.Length(Elex.Specialized.Concepts.ElexDependentStreamHandle);
					preWarden.Update(Elex.Specialized.Concepts.ElexDependentStreamHandle,length, dependent);
					length = depWarden.Length(Elex.Specialized.Concepts.ElexPrecedentStreamHandle);
					depWarden.Update(Elex.Specialized.Concepts.ElexPrecedentStreamHandle,length, precedent);
				}
			}
		}
		/// <summary>
		/// A row gets its kernel only once: a new kernel receives precedent and dependent streams,
		/// is stored in RelatedNodeId and typed with packetType, while a row already holding a
		/// handle returns it and packetType is ignored.
		/// </summary>
		private ObjectHandle CreateKernel(ComponentItemView node, ExpertNeuron layerContainer, ObjectHandle packetType)
		{
			System.Object obj = node["RelatedNodeId"];
			if (obj == null || Convert.IsDBNull(obj))
			{
				IWorkspace workspace = DomainContext.Workspace;
				NativeSector sector = workspace.GetSector() as NativeSector;
				
				try
				{
					ObjectHandle kernelneuronHandle = sector.NextSequence();
					sector.Newobj(kernelneuronHandle,Caldezo.Runtime.Extension.KernelObjectKindId.KernelNeuron);
					NativeWarden childWarden = sector.AttachConnector(kernelneuronHandle) as NativeWarden;
					try 
					{
						childWarden.Newobj(Elex.Specialized.Concepts.ElexPrecedentStreamHandle,KernelObjectKindId.Stream);
						childWarden.Newobj(Elex.Specialized.Concepts.ElexDependentStreamHandle,KernelObjectKindId.Stream);
					}
					finally
					{
						if (childWarden != null) childWarden.Dispose();
					}
					node["RelatedNodeId"] = kernelneuronHandle;
					layerContainer.VnSetType(kernelneuronHandle,packetType);
					return kernelneuronHandle;
				}
				finally
				{
					if (sector != null) sector.Dispose();
				}
			}
			else
			{
				return (ObjectHandle) obj;
			}
		}
		/// <summary>
		/// Creates the kernel the same way as CreateKernel, but always makes a new one that no row
		/// stores; Compile uses it for per-rule and per-negation kernels.
		/// </summary>
		private ObjectHandle CreateKernelDirect( ExpertNeuron layerContainer, ObjectHandle packetType)
		{
			IWorkspace workspace = DomainContext.Workspace;
			NativeSector sector = workspace.GetSector() as NativeSector;
				
			try
			{
				ObjectHandle kernelneuronHandle = sector.NextSequence();
				sector.Newobj(kernelneuronHandle,Caldezo.Runtime.Extension.KernelObjectKindId.KernelNeuron);
				NativeWarden childWarden = sector.AttachConnector(kernelneuronHandle) as NativeWarden;
				try 
				{
					childWarden.Newobj(Elex.Specialized.Concepts.ElexPrecedentStreamHandle,KernelObjectKindId.Stream);
					childWarden.Newobj(Elex.Specialized.Concepts.ElexDependentStreamHandle,KernelObjectKindId.Stream);
				}
				finally
				{
					if (childWarden != null) childWarden.Dispose();
				}
				layerContainer.VnSetType(kernelneuronHandle,packetType);
				return kernelneuronHandle;
			}
			finally
			{
				if (sector != null) sector.Dispose();
			}
		}

		/// <summary>
		/// Creates the layer's expert neuron with two vector wardens, invokes its init reason with
		/// no payload and marks the row "layer"; a row with a stored handle returns it without
		/// reinitialising.
		/// </summary>
		private ObjectHandle CreateLayer(ComponentItemView node)
		{
			System.Object obj = node["RelatedNodeId"];
			if (obj == null || Convert.IsDBNull(obj))
			{
				IWorkspace workspace = DomainContext.Workspace;
				NativeSector sector = workspace.GetSector() as NativeSector;
				
				try
				{
					ObjectHandle expertNeuronHandle = sector.NextSequence();
					sector.Newobj(expertNeuronHandle,Caldezo.Runtime.Extension.KernelObjectKindId.ExpertNeuron);
					NativeWarden childWarden = sector.AttachConnector(expertNeuronHandle) as NativeWarden;
					try 
					{
						childWarden.Newobj(Elex.Specialized.Concepts.ElexFirstActiveVectorHandle,KernelObjectKindId.Warden);
						childWarden.Newobj(Elex.Specialized.Concepts.ElexSecondActiveVectorHandle,KernelObjectKindId.Warden);
						childWarden.Invoke(Elex.Specialized.Concepts.ElexInitLayerInvokeReason,0,IntPtr.Zero);
					}
					finally
					{
						if (childWarden != null) childWarden.Dispose();
					}
					node["RelatedNodeId"] = expertNeuronHandle;
					node["CustomProperties"] = "layer";
					return expertNeuronHandle;
				}
				finally
				{
					if (sector != null) sector.Dispose();
				}
			}
			else
			{
				return (ObjectHandle) obj;
			}
		}
		public void Compile(string text)
		{		
			string textClear = string.Empty;

			int startIndex = 0;
			int startIndexComment= text.IndexOf("/*",startIndex);
			if (startIndexComment >= 0)
			{
				while (startIndex >= 0 && startIndexComment >= 0)
				{
					textClear += text.Substring(startIndex,startIndexComment - startIndex );
					startIndexComment += 2;
					startIndex = text.IndexOf("*/",startIndexComment);
					if (startIndex >=0)
					{
						startIndex += 2;
						startIndexComment = text.IndexOf("/*",startIndex);
					}
				}
			}
			if (startIndex >=0)
			{
				textClear += text.Substring(startIndex, text.Length - startIndex);
			}

			using (ExpertNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as ExpertNeuron)
			{
				startIndex = 0;
				int charIndex = textClear.IndexOf(".",startIndex);
				// Text after the last '.' is never parsed, and pieces with no '-' after their
				// first character are skipped.
				while (charIndex >=0)
				{
					string formula = textClear.Substring(startIndex, charIndex - startIndex);
					
					int equalCharIndex = formula.IndexOf("-");
					
					if (equalCharIndex > 0)
					{
						// The character just before '-' is cut off too, so "out X :- A, not B"
						// gives the head "X" with isOutput set and the body " A, not B"; the
						// length check keeps Substring(0,4) in range.
						string outNodePhrase = formula.Substring(0, equalCharIndex -1).Trim();
						bool isOutput = false;
						if (outNodePhrase.Length > 3 && outNodePhrase.Substring(0,4) == "out ")
						{
							outNodePhrase = outNodePhrase.Substring(4).Trim();
							isOutput = true;
						}
						string cnfPhrase = formula.Substring(equalCharIndex + 1);
						ComponentItemView node = GetNode(outNodePhrase);
						// The head has one shared kernel, while each rule adds its own new kernel
						// linked into it, so two rules for the same head give two separate inputs.
						ObjectHandle krOut = CreateKernel(node,layerContainer,Elex.Specialized.Concepts.ElexAMAXPacketType);
						ObjectHandle krInCurrent = CreateKernelDirect(layerContainer,Elex.Specialized.Concepts.ElexAMINPacketType);

						LinkNN(krInCurrent,krOut);
						
						using(VectorView precedentsNodeView = node["Precedents"] as VectorView)
						{
							foreach (string inNodePhrase in cnfPhrase.Split(','))
							{
								string inNodeName = inNodePhrase.Trim();
								bool negation = false;
								if (inNodeName.Length > 3 && inNodeName.Substring(0,4) == "not ")
								{
									inNodeName = inNodeName.Substring (4).Trim();
									negation = true;
								}
								ComponentItemView nodeAnd = GetNode(inNodeName);
								ObjectHandle krInNode = (ObjectHandle) nodeAnd[KnownNames.ObjectHandle];
								// The literal's handle goes into the head's Precedents view only
								// if it is not already there, so repeated literals are not listed
								// twice.
								if (!precedentsNodeView.ContainsObject(krInNode))
								{
									ComponentItemView newPrecedentsItemView = precedentsNodeView.AddNew();
									newPrecedentsItemView[KnownNames.ObjectHandle] = krInNode;
								}

								ObjectHandle krInAnd = CreateKernel(nodeAnd,layerContainer,Elex.Specialized.Concepts.ElexAMAXPacketType);
								ObjectHandle krCurrentTmp = krInCurrent;
								// A negated literal is routed through its own new
								// ElexANMAXPacketType kernel, which feeds the rule kernel, instead
								// of linking straight to it.
								if (negation)
								{
									krCurrentTmp = CreateKernelDirect(layerContainer,Elex.Specialized.Concepts.ElexANMAXPacketType);
									LinkNN (krCurrentTmp,krInCurrent);
								}
								LinkNN(krInAnd, krCurrentTmp);
							}
						}
						if (isOutput)
						{
							node["CustomProperties"]="out";
						}
					}
					startIndex = charIndex + 1;
					charIndex = textClear.IndexOf(".",startIndex);
				}
			}
		}	
		/// <summary>
		/// Repeats VnCalculate until it returns zero or less.
		/// </summary>
		public void Calculate()
		{
			using (ExpertNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as ExpertNeuron)
			{
				while (layerContainer.VnCalculate() > 0);
			}
		}
		/// <summary>
		/// Needs the row to hold a kernel handle in RelatedNodeId, which Compile stores when it
		/// creates the node's kernel; GetNodeValue reads through the same handle.
		/// </summary>
		public void SetNodeValue(ComponentItemView node, int value)
		{
			using (ExpertNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as ExpertNeuron)
			{
				ObjectHandle nodeHandle = (ObjectHandle) node["RelatedNodeId"];
				layerContainer.VnSetValue(nodeHandle,value);
			}
		}
		public int GetNodeValue(ComponentItemView node)
		{
			using (ExpertNeuron layerContainer = DomainContext.AttachConnector(layerHandle) as ExpertNeuron)
			{
				ObjectHandle nodeHandle = (ObjectHandle) node["RelatedNodeId"];
				return layerContainer.VnGetValue(nodeHandle);
			}
		}
	}
}
