/*
 * Static helpers that read, write, link and build components through connectors taken from a
 * container or its workspace. Each helper attaches the connectors it needs, uses them and disposes
 * them before returning, so none is handed back to the caller. Writes fall back to creating the
 * connector when the container has none, and the attribute descriptor looked up in the workspace
 * picks its type. CreateInstance turns a TypeDescriptor handle into a live CLR object.
 */
using System;
using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Specialized;

namespace Caldezo.Integrator
{
    public class Utilites
    {
        /// <summary>
        /// Private constructor, so the class cannot be created from outside and only its static
        /// helpers are used.
        /// </summary>
        private Utilites()
        {
        }

        /// <summary>
        /// Yields the component behind the handle, or null when the container has no connector for
        /// it; `using` accepts a null connector, and only the component outlives the call.
        /// </summary>
        public static object ObtainComponent(IContainer container, ObjectHandle handle)
        {
            object result;
            using (IConnector connector = container.AttachConnector(handle))
            {
                if (connector != null)
                {
                    result = connector.Component;
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes value into the handle's component, creating the connector first when the
        /// container does not have one yet.
        /// </summary>
        public static void UpdateComponent(IContainer container, ObjectHandle handle, object value)
        {
            IConnector attach = null;
            try
            {
                attach = container.AttachConnector(handle);
                // With no connector in the container, the attribute descriptor is read through the
                // container's workspace (the container is cast to IConnector to reach it), and its
                // AttributeTypeIdHandle sets the type of the new connector.
                if (attach == null)
                {
                    using (IConnector tempConn = ((IConnector)container).Workspace.AttachConnector(handle))
                    {
                        IAttributeDescriptor attrDesc = tempConn.Component as IAttributeDescriptor;
                        attach = container.CreateConnector(handle, attrDesc.AttributeTypeIdHandle);
                    }
                }
                attach.Component = value;
            }
            finally
            {
                // attach is still null here if AttachConnector or CreateConnector threw, so it is
                // checked before disposing.
                if (attach != null)
                {
                    attach.Dispose();
                }
            }
        }

        /// <summary>
        /// Engages the handle's connector into the container. A NativeWarden that already has a map
        /// for the handle is skipped, and any other kind of container is always engaged.
        /// </summary>
        public static void EngageConnector(IContainer container, ObjectHandle plasma)
        {
            NativeWarden warden = container as NativeWarden;
            if (warden == null || !warden.HasMap(plasma))
            {
                // The connector comes from the container's workspace and is disposed as soon as
                // EngageConnector returns.
                using (IConnector attach = ((IConnector)container).Workspace.AttachConnector(plasma))
                {
                    container.EngageConnector(plasma, attach);
                }
            }
        }

        /// <summary>
        /// Builds a CLR object for the type a TypeDescriptor handle names. It returns null when
        /// typeId does not compare above ObjectHandle.Null or when the type is abstract.
        /// </summary>
        public static object CreateInstance(IWorkspace workspace, ObjectHandle typeId, object[] args)
        {
            object instance = null;
            if (((IComparable)typeId).CompareTo(ObjectHandle.Null) > 0)
            {
                using (IConnector typeAttach = workspace.AttachConnector(typeId))
                {
                    TypeDescriptor typeDesc = (TypeDescriptor) typeAttach.Component;
                    Type cls = typeDesc.ComponentType;
                    if (cls.IsAbstract)
                    {
                        instance = null;
                    }
                    else
                    {
                        // A null args array calls the parameterless constructor; otherwise
                        // Activator picks the constructor that matches the argument values.
                        if (args == null)
                        {
                            instance = System.Activator.CreateInstance(cls);
                        }
                        else
                        {
                            instance = System.Activator.CreateInstance(cls, args);
                        }
                    }
                }
            }
            return instance;
        }
    }
}
