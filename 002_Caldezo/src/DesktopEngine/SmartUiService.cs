/*
 * Handles the Open command for the desktop engine and passes every other message to the base UI
 * service. It fills an open-file dialog with file types read from the UiFileTypes view plus three
 * built-in entries, sorted by ordinal. A chosen file whose type is registered goes to that type's
 * UI service as a FileNameEventArgs; anything else is loaded as a database through
 * SmartContextFactory, added to the application, and handed to the UI service recorded for its
 * domain as a DomainContextEventArgs. The original message and sender are forwarded in both cases.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Caldezo;
using Caldezo.AttributeGraph;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Windows.Forms;
using Caldezo.Windows.Forms.Reflection;
using Caldezo.Windows.Forms.IO;
using Utilites = Caldezo.Management.Utilites;

namespace Caldezo.DesktopEngine
{
	public class SmartUiService : UiServiceDescriptor
	{
		public SmartUiService()
		{
		}

		/// <summary>
		/// One filter row of the dialog; Id is ObjectHandle.Null for the built-in rows, which later
		/// marks them as database formats.
		/// </summary>
		private struct FileTypeEntry
		{
			public ObjectHandle Id;
			public string Name;
			public string DisplayName;
			public int Ordinal;
			public FileTypeEntry( ObjectHandle id, string name, string displayName, int ordinal )
			{
				Id = id;
				Name = name;
				DisplayName = displayName;
				Ordinal = ordinal;
			}
		}

		/// <summary>
		/// Orders entries by descending Ordinal, so registered types with higher ordinals come
		/// first and the built-ins at -100, -200 and -300 follow in that order.
		/// </summary>
		private class FileTypeEntryComparer : IComparer
		{
			public int Compare( object x, object y )
			{
				int p1 = ((FileTypeEntry)x).Ordinal;
				int p2 = ((FileTypeEntry)y).Ordinal;
				if( p1 < p2 )
					return 1;
				if( p1 > p2 )
					return -1;
				return 0;
			}
		}

		#region Actions
			public override bool CommandActivated( IConnector message, object sender, object argument )
			{
				string messageName = ((MessageDescriptor)message.Component).Name;

				switch( messageName )
				{
					case "Open":
						//Show Open File Dialog
						Caldezo.Windows.Forms.Application app = DomainContext.Application as Caldezo.Windows.Forms.Application;
						OpenFileDialog dialog = new OpenFileDialog();
						ArrayList fileTypes = new ArrayList();
						TableView tableFileTypes = Utilites.GetView( DomainContext, "UiFileTypes" );
						try
						{
							if( tableFileTypes != null )
							{
								foreach( ComponentItemView v in (SimpleView)tableFileTypes )
								{
									IComposite c = v.GetComposite();
									try
									{
										UiFileTypeDescriptor fileType = ((IConnector)c).Component as UiFileTypeDescriptor;
										// Pipes are replaced by slashes because the dialog filter
										// uses '|' to separate display names from patterns.
										fileTypes.Add( new FileTypeEntry( c.PlasmaHandle, 
																			fileType.Name.Replace( "|", "/" ),
																			fileType.DisplayName.Replace( "|", "/" ),
																			fileType.Ordinal ) );
									}
									finally
									{
										if( c != null )
										{
											((IDisposable)c).Dispose();
										}
									}
								}
							}
						}
						finally
						{
							if( tableFileTypes != null )
							{
								((IDisposable)tableFileTypes).Dispose();
							}
						}
						fileTypes.Add( new FileTypeEntry( ObjectHandle.Null, "*.vnn", "Caldezo Database files (*.vnn)", -100 ) );
						fileTypes.Add( new FileTypeEntry( ObjectHandle.Null, "*.bin", "Caldezo Database files (*.bin)", -200 ) );
						fileTypes.Add( new FileTypeEntry( ObjectHandle.Null, "*.*", "All files", -300 ) );
						// Example: one registered type with ordinal 10 yields the order
						// registered, *.vnn, *.bin, *.*.
						fileTypes.Sort( new FileTypeEntryComparer() );

						bool first = true;
						string filter = "";
						foreach( FileTypeEntry e in fileTypes )
						{
							if( first )
								first = false;
							else
								filter += "|";
							// The filter is a flat list of display-name and pattern pairs, e.g.
							// "Caldezo Database files (*.vnn)|*.vnn|All files|*.*".
							filter += e.DisplayName + "|" + e.Name;
						}

						dialog.Filter = filter;
						dialog.DefaultExt = "vnn";
						if( dialog.ShowDialog( app.PrimaryWindow ) == DialogResult.OK )
						{
							int fileTypeIndex = -1;
							// FilterIndex is one-based. The last row, All files unless a
							// registered type sorts below -300, is excluded here, so choosing it
							// falls through to matching by extension; with four rows, FilterIndex
							// 4 does that.
							if( dialog.FilterIndex > 0 && dialog.FilterIndex < fileTypes.Count )
							{
								fileTypeIndex = dialog.FilterIndex - 1;
							}
							else
							{
								string extension = Path.GetExtension( dialog.FileName ).ToLower();
								// The search also skips the last row; a file named data.VNN gives
								// "*.vnn", which matches the built-in row and leaves its null Id.
								for( int i = 0; i < fileTypes.Count - 1; i++ )
								{
									FileTypeEntry entry = (FileTypeEntry)fileTypes[i];
									if( "*" + extension == entry.Name.ToLower() )
									{
										fileTypeIndex = i;
										break;
									}
								}
							}

							ObjectHandle fileTypeHandle = ObjectHandle.Null;
							if( fileTypeIndex >= 0 )
							{
								fileTypeHandle = ((FileTypeEntry)fileTypes[fileTypeIndex]).Id;
							}
							// Built-in rows and unmatched extensions both end up here and are
							// opened as databases.
							if( ObjectHandle.Null.Equals( fileTypeHandle ) )
							{
								// The empty template path makes the factory skip any import; 4 and
								// true are the cluster frame size and versions arguments.
								IContextFactory factory = new SmartContextFactory( app, dialog.FileName, 
																				   null, 4, true,
																				   "", false );
								((IComponent)factory).SetConnector( SerializeDirection.Outgoing, new SurrogateComposite( DomainContext.Workspace ) );
								// LoadContext installs an Integrator.Activator on the loaded
								// workspace before the context is taken from it.
								IWorkspace w = factory.LoadContext( dialog.FileName, false );
								DomainContext context = ((IConnector)w).Component as DomainContext;
								app.AddDomain( context );
								// The new context's domain name is looked up in the current
								// context's DomainContexts table to find which UI service handles
								// it.
								ObjectHandle handle = Utilites.ResolveHandle( DomainContext, "DomainContexts", "Name", context.DomainName );
								ObjectHandle uiServiceHandle = ObjectHandle.Null;
								if( !ObjectHandle.Null.Equals( handle ) )
								{
									IComposite ci = DomainContext.AttachConnector( handle );
									try
									{
										if( ci != null )
										{
											IConnector cci = ci as IConnector;
											DomainContextDescriptor vc = cci.Component as DomainContextDescriptor;
											uiServiceHandle = vc.UiServiceIdHandle;
										}
									}
									finally
									{
										if( ci != null )
										{
											((IDisposable)ci).Dispose();
										}
									}
								}
								if( !ObjectHandle.Null.Equals( uiServiceHandle ) )
								{
									IComposite ui = DomainContext.AttachConnector( uiServiceHandle );
									try
									{
										if( ui != null )
										{
											IConnector cui = ui as IConnector;
											UiServiceDescriptor uiService = cui.Component as UiServiceDescriptor;
											uiService.CommandActivated( message, sender, new DomainContextEventArgs( context ) );
										}
									}
									finally
									{
										if( ui != null )
										{
											((IDisposable)ui).Dispose();
										}
									}
								}
								else
								{
									// Reached when the domain is unknown or its descriptor names
									// no UI service; the name is read before Shutdown so it can be
									// shown in the message.
									string domainName = context.Workspace.Name;
									context.Shutdown();
									app.MessageBox( "This Database has unknown Domain Name and can't be opened\r\n\r\n" +
													"Please reinstall components for DomainName = '" + domainName + "'",
													"Opening Database error",
													MessageBoxStyle.OK | MessageBoxStyle.Error,
													MessageBoxIcon.Error );

								}
							}
							else
							{
								// A registered file type is forwarded by path to its own UI
								// service; if it names none, nothing happens.
								ObjectHandle uiServiceHandle = ObjectHandle.Null;
								IComposite ct = DomainContext.AttachConnector( fileTypeHandle );
								try
								{
									UiFileTypeDescriptor fileType = ((IConnector)ct).Component as UiFileTypeDescriptor;
									uiServiceHandle = fileType.UiServiceIdHandle;
								}
								finally
								{
									if( ct != null )
									{
										((IDisposable)ct).Dispose();
									}
								}
								if( !ObjectHandle.Null.Equals( uiServiceHandle ) )
								{
									IComposite ui = DomainContext.AttachConnector( uiServiceHandle );
									try
									{
										if( ui != null )
										{
											IConnector cui = ui as IConnector;
											UiServiceDescriptor uiService = cui.Component as UiServiceDescriptor;
											uiService.CommandActivated( message, sender, new FileNameEventArgs( dialog.FileName ) );
										}
									}
									finally
									{
										if( ui != null )
										{
											((IDisposable)ui).Dispose();
										}
									}
								}
							}
						}
						
                        // Open is reported as handled even when the dialog is cancelled or no
                        // service takes the file.
                        return true;
				}
				return base.CommandActivated( message, sender, argument );
			}
		#endregion
	}
}
