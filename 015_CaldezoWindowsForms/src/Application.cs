/*
 * Provides an abstract Windows Forms application layer on top of Caldezo.Integrator.Application,
 * built around one primary window that a derived class creates in CreatePrimaryWindow. Show
 * creates that window the first time LogIn succeeds. m_PrimaryWindow holds the window, and
 * SetPrimaryWindow and the window's Disposing handler keep it current, raising
 * PrimaryWindowChanged through the base event handler list. Show, Hide, Visible and LogOut all act
 * on that window. Their errors go to ProcessException, which reports through the MessageBox
 * overloads; those dialogs are owned by the window when one exists. DefaultUserRegistryKey lazily
 * opens or creates a per-user, per-version registry key.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Resources;

using Caldezo;
using Caldezo.Integrator;

namespace Caldezo.Windows.Forms
{
	/// <summary>
	/// This is the base class for all applications
	/// </summary>
	public abstract class Application : Caldezo.Integrator.Application
	{
		#region Procedures

		/// <summary>
		/// Process-wide static slot; the constructor does not fill it, so it stays null until
		/// something assigns Instance.
		/// </summary>
		protected static Application m_Instance = null;
		public static Application Instance
		{
			get
			{
				return m_Instance;
			}
			set
			{
				m_Instance = value;
			}
		}

		/// <summary>
		/// Called by Show only while no primary window exists; the result is assigned through
		/// PrimaryWindow, so it gets hooked up like any other window.
		/// </summary>
		protected abstract Form CreatePrimaryWindow();

		#endregion

		#region Definitions

		public Application()
			: base()
		{
		}

		/// <summary>
		/// Gets the directory that holds the assembly of the
		/// application.
		/// </summary>
		public string ApplicationDirectory
		{
			get
			{
				// GetType() is the runtime (derived) type, so this is the folder of the concrete
				// application's assembly, not necessarily the one holding this base class.
				return Path.GetDirectoryName(
					GetType().Assembly.Location
				);
			}
		}

		/// <summary>
		/// Application initalization
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
		}

		// Gets and sets the primary window of this application.
		protected internal static readonly object PrimaryWindowChangedEvent =
			new object();

		/// <summary>
		/// Written only through SetPrimaryWindow and the Disposing handler, so subscription and
		/// change events stay paired with the stored value.
		/// </summary>
		protected Form m_PrimaryWindow = null;
		public Form PrimaryWindow
		{
			get
			{
				return m_PrimaryWindow;
			}
			set
			{
				SetPrimaryWindow(value);
			}
		}

		protected virtual void SetPrimaryWindow(Form primaryWindow)
		{
			// Assigning the same window again does nothing and raises no event.
			if (m_PrimaryWindow != primaryWindow)
			{
				if (m_PrimaryWindow != null)
				{
					// Detaching the old window reuses the disposing path, which unsubscribes it,
					// clears the field and raises PrimaryWindowChanged, so a swap raises the event
					// once here and again at the end.
					m_PrimaryWindow_Disposing(
						m_PrimaryWindow, EventArgs.Empty
					);
				}

				m_PrimaryWindow = primaryWindow;

				// The window is connected in both directions to a composite built over
				// MasterContext.Workspace.
				if (m_PrimaryWindow != null)
				{
					((IDisposable)m_PrimaryWindow).Disposing +=
						new EventHandler(m_PrimaryWindow_Disposing);

					((IComponent)m_PrimaryWindow).SetConnector(
						SerializeDirection.InOut,
						new Caldezo.Runtime.SurrogateComposite
						(
							MasterContext.Workspace
						)
					);
				}

				OnPrimaryWindowChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Runs when the window is disposed, or directly from SetPrimaryWindow, and always leaves
		/// the application with no primary window.
		/// </summary>
		private void m_PrimaryWindow_Disposing(object sender, EventArgs e)
		{
			((IDisposable)m_PrimaryWindow).Disposing -=
				new EventHandler(m_PrimaryWindow_Disposing);

			m_PrimaryWindow = null;

			OnPrimaryWindowChanged(this, EventArgs.Empty);
		}

		public event EventHandler PrimaryWindowChanged
		{
			add
			{
				GetEventHandlerList().AddHandler
				(
					PrimaryWindowChangedEvent, value
				);
			}
			remove
			{
				GetEventHandlerList().RemoveHandler
				(
					PrimaryWindowChangedEvent, value
				);
			}
		}

		protected virtual void OnPrimaryWindowChanged(object sender, EventArgs e)
		{
			// Handlers live in the shared event handler list under PrimaryWindowChangedEvent, so
			// the key must stay the same object for add, remove and raise.
			EventHandler handler = (EventHandler)
				GetEventHandlerList()[PrimaryWindowChangedEvent];

			if (handler != null)
			{
				handler(this, e);
			}
		}

		// Logs the user into the application.
		public virtual bool LogIn()
		{
			// Default accepts every user; overrides returning false make Show return false without
			// creating or showing a window.
			return true;
		}

		// Logs the user out of the application.
		public virtual void LogOut()
		{
			try
			{
				// Closes through the most specific Close available: IPrimaryWindow first, then
				// DesktopComponent, then plain Form.
				IPrimaryWindow primaryWindow = m_PrimaryWindow as IPrimaryWindow;

				if (primaryWindow != null)
				{
					primaryWindow.Close();
				}
				else
				{
					DesktopComponent desktopComponent =
						m_PrimaryWindow as DesktopComponent;

					if (desktopComponent != null)
					{
						desktopComponent.Close();
					}
					else
					{
						Form form = m_PrimaryWindow;

						if (form != null)
						{
							form.Close();
						}
					}
				}
			}
			catch (Exception ex)
			{
				ProcessException(ex, "Application.LogOut");
			}
		}

		public bool Show()
		{
			try
			{
				if (LogIn())
				{
					if (m_PrimaryWindow == null)
					{
						// Going through the property setter attaches the disposing hook and raises
						// PrimaryWindowChanged.
						PrimaryWindow = CreatePrimaryWindow();
					}

					// If CreatePrimaryWindow returned null, this throws, and the catch below
					// reports it and returns false.
					m_PrimaryWindow.Show();
					m_PrimaryWindow.Activate();
					return true;
				}

				return false;
			}
			catch (Exception ex)
			{
				ProcessException(ex, "Application.Show");
				return false;
			}
		}

		public void Hide()
		{
			try
			{
				if (m_PrimaryWindow != null)
				{
					m_PrimaryWindow.Hide();
				}
			}
			catch (Exception ex)
			{
				ProcessException(ex, "Application.Hide");
			}
		}

		public bool Visible
		{
			get
			{
				return
					m_PrimaryWindow != null &&
					m_PrimaryWindow.Visible;
			}

			set
			{
				if (m_PrimaryWindow != null)
				{
					if (value)
					{
						m_PrimaryWindow.Visible = true;
						m_PrimaryWindow.Activate();
					}
					else
					{
						m_PrimaryWindow.Visible = false;
					}
				}
				else if (value)
				{
					// Setting true with no window goes through the full Show path, including LogIn
					// and window creation.
					Show();
				}
			}
		}

		public override void ProcessException(Exception ex, string source)
		{
			try
			{
				Caldezo.Runtime.NativeException nativeException =
					ex as Caldezo.Runtime.NativeException;

				// A NativeException carrying the FileVersion result is dropped silently. The check
				// has its own try so that a failure here still lets the report below run.
				if ((nativeException != null) &&
					(nativeException.ResultHandle ==
					Caldezo.Runtime.ErrorResults.FileVersion)) return;
			}
			catch
			{ }

			try
			{
				string message = ex == null
					? string.Empty : ex.ToString();

				string caption = source;

				DialogResult result =
					MessageBox
					(
						message, caption,
						Caldezo.MessageBoxStyle.BriefOK,
						MessageBoxIcon.Error
					);

				// The Abort result ends the process with exit code 65535.
				if (result == DialogResult.Abort)
				{
					Environment.Exit(65535);
				}
			}
			catch
			{
				// Fallback when the themed dialog itself fails.
				System.Windows.Forms.MessageBox.Show
				(
					ex.ToString(),
					"Unexpected error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		internal void ProcessException(string rcaption, Exception ex)
		{
			try
			{
				ResourceManager resources =
					new ResourceManager
					(
						typeof(Application)
					);

				// Looks up "<rcaption>.Caption" in the resources of this Application class; for
				// example, rcaption "Save" reads the key "Save.Caption".
				string caption = (string)
					resources.GetObject
					(
						rcaption + ".Caption"
					);

				ProcessException(ex, caption);
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show
				(
					ex.ToString(),
					"Unexpected error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		public DialogResult MessageBox(string message, string caption)
		{
			return MessageBox(message, caption,
				Caldezo.MessageBoxStyle.BriefOK,
				MessageBoxIcon.Information,
				MessageBoxDefaultButton.Button1);
		}

		public DialogResult MessageBox(
			string message,
			string caption,
			Caldezo.MessageBoxStyle style,
			MessageBoxIcon icon)
		{
			return MessageBox(message, caption, style, icon,
				MessageBoxDefaultButton.Button1);
		}

		public DialogResult MessageBox(
			string message,
			string caption,
			Caldezo.MessageBoxStyle style,
			MessageBoxIcon icon,
			MessageBoxDefaultButton defaultButton)
		{
			DialogResult result;

			// The application stays disabled while the dialog is up; the finally block restores
			// the earlier state even if showing the dialog throws.
			bool enabled = Enabled;
			Enabled = false;

			try
			{
				// The Brief styles use the ErrorReport form; the rest map to standard message box
				// buttons.
				if (style < Caldezo.MessageBoxStyle.ShortAbortRetryIgnore)
				{
					ErrorReport errorReport = new ErrorReport();
					errorReport.Message = message;
					errorReport.Text = caption;
					// The ErrorReport form's single button is relabelled OK for BriefOK.
					if (style == Caldezo.MessageBoxStyle.BriefOK)
						errorReport.btnCancel.Text = "OK";

					// Information messages get a recoloured form, panel and button; other icons
					// keep the form's own colours.
					if (icon == MessageBoxIcon.Information)
					{
						errorReport.BackColor = Color.Aquamarine;
						errorReport.pnlButtons.BackColor =
							errorReport.BackColor;

						errorReport.btnCancel.BackColor = Color.Turquoise;
					}

					if (m_PrimaryWindow != null)
					{
						result =
							errorReport.ShowDialog(m_PrimaryWindow);
					}
					else
					{
						result = errorReport.ShowDialog();
					}
					errorReport.Dispose();

				}
				else
				{
					System.Windows.Forms.MessageBoxButtons buttons;
					// The DefaultIsSecond flag overrides the defaultButton argument.
					if ((style & Caldezo.MessageBoxStyle.DefaultIsSecond) != 0)
						defaultButton = MessageBoxDefaultButton.Button2;
					// The low byte holds the buttons; the flags above it are read separately.
					switch ((Caldezo.MessageBoxStyle)((int)style & 0xFF))
					{
						case Caldezo.MessageBoxStyle.ShortAbortRetryIgnore:
							buttons = MessageBoxButtons.AbortRetryIgnore;
							break;

						case Caldezo.MessageBoxStyle.ShortOK:
							buttons = MessageBoxButtons.OK;
							break;

						case Caldezo.MessageBoxStyle.ShortOKCancel:
							buttons = MessageBoxButtons.OKCancel;
							break;

						case Caldezo.MessageBoxStyle.ShortRetryCancel:
							buttons = MessageBoxButtons.RetryCancel;
							break;

						case Caldezo.MessageBoxStyle.ShortYesNo:
							buttons = MessageBoxButtons.YesNo;
							break;

						case Caldezo.MessageBoxStyle.ShortYesNoCancel:
							buttons = MessageBoxButtons.YesNoCancel;
							break;

						// Unrecognised button values fall back to a plain OK box.
						default:
							buttons = MessageBoxButtons.OK;
							break;
					}

					if (m_PrimaryWindow != null)
					{
						result =
							System.Windows.Forms.MessageBox.Show
							(
								m_PrimaryWindow,
								message,
								caption,
								buttons,
								icon,
								defaultButton
							);
					}

					else
					{
						result = System.Windows.Forms.MessageBox.Show
						(
							message,
							caption,
							buttons,
							icon,
							defaultButton
						);
					}
				}
			}
			finally
			{
				Enabled = enabled;
			}

			return result;
		}

		private RegistryKey m_DefaultUserRegistryKey = null;

		public RegistryKey DefaultUserRegistryKey
		{
			get
			{
				// Built once and cached; later reads return the same key object.
				if (m_DefaultUserRegistryKey == null)
				{
					try
					{
						string productVersion =
							System.Windows.Forms.Application.ProductVersion;
						int n = productVersion.IndexOf('.');
						if (n > 0)
						{
							n = productVersion.IndexOf('.', n + 1);
						}
						if (n > 0)
						{
							productVersion = productVersion.Substring(0, n);
						}
						RegistryKey childKey = null;
						RegistryKey parentKey = null;
						RegistryKey grandparentKey =
							Registry.CurrentUser;

						// Each level is first opened read-only and reopened writable only when a
						// child must be created under it.
						parentKey =
							grandparentKey.OpenSubKey("Software");

						bool parentWritable = false;

						childKey =
							parentKey.OpenSubKey
							(
								System.Windows.Forms.Application.CompanyName
							);

						bool childCreated = false;

						if (childKey == null)
						{
							if (!parentWritable)
							{
								parentWritable = true;
								parentKey.Close();
								parentKey =
									Registry.CurrentUser.OpenSubKey
									(
										"Software", true
									);
							}

							childKey =
								parentKey.CreateSubKey
								(
									System.Windows.Forms.Application.CompanyName
								);

							childCreated = true;
						}

						grandparentKey = parentKey;
						parentKey = childKey;
						childKey = null;

						// A key this code just created is already writable, so creating beneath it
						// skips the reopen.
						parentWritable = childCreated;

						childKey =
							parentKey.OpenSubKey
							(
								System.Windows.Forms.Application.ProductName
							);

						childCreated = false;

						if (childKey == null)
						{
							if (!parentWritable)
							{
								parentWritable = true;
								parentKey.Close();
								parentKey =
									grandparentKey.OpenSubKey
									(
										System.Windows.Forms.Application.CompanyName,
										true
									);
							}

							childKey =
								parentKey.CreateSubKey
								(
									System.Windows.Forms.Application.ProductName
								);

							childCreated = true;
						}

						grandparentKey.Close();
						grandparentKey = parentKey;
						parentKey = childKey;
						childKey = null;

						parentWritable = childCreated;

						// The version key is opened writable because it is handed out for callers
						// to write settings.
						childKey =
							parentKey.OpenSubKey
							(
								productVersion,
								true
							);

						if (childKey == null)
						{
							if (!parentWritable)
							{
								parentWritable = true;
								parentKey.Close();
								parentKey =
									grandparentKey.OpenSubKey
									(
										System.Windows.Forms.Application.ProductName,
										true
									);
							}

							childKey =
								parentKey.CreateSubKey
								(
									productVersion
								);
						}

						// Every intermediate key is closed; only the version key is kept.
						grandparentKey.Close();
						parentKey.Close();

						m_DefaultUserRegistryKey = childKey;
					}
					catch (Exception ex)
					{
						ProcessException(ex, "Application.DefaultUserRegistryKey");
					}
					finally
					{
						if (m_DefaultUserRegistryKey == null)
						{
							// Whether an exception was reported or not, a null result falls back
							// to the standard per-user application data key, so the getter does
							// not return null.
							m_DefaultUserRegistryKey =
								System.Windows.Forms.Application.UserAppDataRegistry;
						}
					}
				}

				return m_DefaultUserRegistryKey;
			}
		}

		#endregion
	}
}
