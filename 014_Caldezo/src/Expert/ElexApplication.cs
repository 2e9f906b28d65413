/*
 * Keeps one shared ElexApplication that forwards domain registrations to the host Application. The
 * instance is created on first access to Instance, which subscribes it to the host's Releasing
 * event. Disposing it unsubscribes it and clears the static field, so the next access builds a
 * fresh one.
 */
using System;
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;

using Caldezo;
using Caldezo.Management;
using Caldezo.Runtime;
using Caldezo.Runtime.Extension;
using Caldezo.Integrator;

using Caldezo.Windows.Forms;
using CInterop = Caldezo.Runtime.CInterop;
using Application = Caldezo.Windows.Forms.Application;
using ArrayList       = System.Collections.ArrayList;
using IDataReader     = System.Data.IDataReader;
using IDbCommand      = System.Data.IDbCommand;
using IDbTransaction  = System.Data.IDbTransaction;
using OleDbCommand    = System.Data.OleDb.OleDbCommand;

using Caldezo.Data;
using Caldezo.Elex.Specialized;

namespace Caldezo.Expert
{
	public class ElexApplication :  GenericComponent
	{
		protected Application m_Application;
		protected static ElexApplication m_Instance;

		private ElexApplication()
		{
			m_Application =  Application.Instance;
			m_Application.Releasing += new CancelEventHandler( this.m_Application_Releasing );
		}

		public static ElexApplication Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = new ElexApplication();
					// The static handler is attached once for each instance created, so every
					// instance clears itself on disposal.
					m_Instance.Disposing += new EventHandler( m_Instance_Disposing );
				}
				return m_Instance;
			}
		}
						
		/// <summary>
		/// Runs when the current instance is disposed. Without this, Instance would keep returning
		/// the disposed object, and the application would keep its handler.
		/// </summary>
		private static void m_Instance_Disposing(object sender, EventArgs e)
		{
			ElexApplication instance = (ElexApplication)sender;
			// Removing a newly built delegate works because delegates compare equal when their
			// target and method match.
			instance.m_Application.Releasing -= new CancelEventHandler( instance.m_Application_Releasing );
			m_Instance = null;
		}


		public void AddDomain( DomainContext c )
		{
			m_Application.AddDomain( c );
		}



		/// <summary>
		/// The body is empty, so it never sets e.Cancel and never blocks the host from releasing.
		/// </summary>
		private void m_Application_Releasing( object sender, CancelEventArgs e)
		{
		}


	}
}
