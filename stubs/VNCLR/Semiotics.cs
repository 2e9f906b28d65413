// Stand-in for the native kernel library VNCLR: the entry points of the semiotic facades (M1Facade, M2Facade) over SemioticMatrix.
using System;
using Caldezo;
using Caldezo.Runtime;
using VNPI;

internal static unsafe partial class Module
{
	const uint FacadeDone = 0xC0000000u, FacadeNotFound = 0xFFFFFFFCu;

	/// <summary>
	/// A facade is a kernel object of its own beside the domain of the workspace, kept out of the store;
	/// its component is the matrix of the sector it works on.
	/// </summary>
	internal static _s_root_GenericObject* CreateFacade(IWorkspace workspace, int kind)
	{
		using (NativeObject domain = ((IReference)workspace).AttachNativeObject())
		{
			KernelObject d = KernelObject.FromPointer((_s_root_GenericObject*)domain.ObjectIntPtr.ToPointer());
			KernelObject facade = new KernelObject();
			facade.m_Ground = d.m_Ground;
			facade.Kind = kind;
			facade.Link = d.Handle;
			return facade.Pointer;
		}
	}

	internal static SemioticMatrix Matrix(_s_root_GenericObject* facade)
	{
		SemioticMatrix matrix = KernelObject.FromPointer(facade).Component as SemioticMatrix;
		if (matrix == null) throw new NativeException(ObjectHandle.Null, "The facade has no sector.");
		return matrix;
	}

	/// <summary>
	/// An object of the facade's store by its ground handle, or null.
	/// </summary>
	internal static IComposite AttachFacadeObject(_s_root_GenericObject* facade, int ground)
	{
		KernelObject target = KernelObject.FromPointer(facade).m_Ground.Get(ground);
		if (target == null) return null;
		return (IComposite)NativeWarden.GetComposite(target, new ObjectHandle(target.Plasma), ObjectHandle.Null);
	}

	static KernelObject DomainSector(KernelObject facade)
	{
		KernelObject domain = facade.m_Ground.Get(facade.Link);
		return domain == null ? null : facade.m_Ground.Get(domain.Link);
	}

	static uint ReviveSector(_s_root_GenericObject* p0, int plasma, int textKind)
	{
		KernelObject facade = KernelObject.FromPointer(p0);
		KernelObject domainSector = DomainSector(facade);
		KernelObject sector = domainSector == null ? null : domainSector.Child(plasma);
		if (sector == null) throw new NativeException(new ObjectHandle(plasma), "No semiotic sector " + plasma + ".");
		facade.Component = new SemioticMatrix(sector, textKind);
		return FacadeDone;
	}

	static uint CreateSector(_s_root_GenericObject* p0, int plasma, int sectorKind, int textKind)
	{
		KernelObject facade = KernelObject.FromPointer(p0);
		DomainSector(facade).Newobj(plasma, sectorKind);
		return ReviveSector(p0, plasma, textKind);
	}

	// M2: texts are wardens, so that their users can be engaged into them
	public static uint M2Facade__CreateSector(_s_root_GenericObject* p0, int plasma)
	{
		return CreateSector(p0, plasma, KernelObjectKindId.Warden.ToInt32(), KernelObjectKindId.Warden.ToInt32());
	}

	public static uint M2Facade__ReviveSector(_s_root_GenericObject* p0, void* p1)
	{
		return ReviveSector(p0, (int)p1, KernelObjectKindId.Warden.ToInt32());
	}

	public static uint M2Facade__DeposeMatrix(_s_root_GenericObject* p0)
	{
		KernelObject.FromPointer(p0).Component = null;
		return FacadeDone;
	}

	// M1: texts are neurons, streams that hold the handles of their users
	public static uint M1Facade__CreateSector(_s_root_GenericObject* p0, int plasma)
	{
		return CreateSector(p0, plasma, Caldezo.Runtime.Semiotics.KernelObjectKindId.M1Sector.ToInt32(), Caldezo.Runtime.Semiotics.KernelObjectKindId.M1Neuron.ToInt32());
	}

	public static uint M1Facade__ReviveSector(_s_root_GenericObject* p0, int p1, int p2)
	{
		return ReviveSector(p0, p1, Caldezo.Runtime.Semiotics.KernelObjectKindId.M1Neuron.ToInt32());
	}

	public static uint M1Facade__LaunchFringe(_s_root_GenericObject* p0)
	{
		Matrix(p0).LaunchFringe();
		return FacadeDone;
	}

	// the symbol of a character is its code
	public static uint M1Facade__ResolveChar(_s_root_GenericObject* p0, ushort p1, void** p2, int p3)
	{
		*p2 = (void*)p1;
		return FacadeDone;
	}

	public static uint M1Facade__CreateSymbol(_s_root_GenericObject* p0, int p1, int p2)
	{
		return Matrix(p0).CreateSymbol((char)p1, p2 != 0) ? FacadeDone : FacadeNotFound;
	}
}
