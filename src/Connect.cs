using System;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using System.Windows.Forms;

namespace RecentProjectCleaner
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	public partial class Connect : IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
		public Connect()
		{
		}

		private DTE2 _applicationObject;
		private AddIn _addInInstance;

		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			_applicationObject = (DTE2)application;
			_addInInstance = (AddIn)addInInst;
			if (connectMode == ext_ConnectMode.ext_cm_UISetup)
			{
				object[] contextGUIDS = new object[] { };
				CommandBarPopup toolsPopup = (CommandBarPopup)((CommandBars)_applicationObject.CommandBars)["MenuBar"].Controls["Tools"];
				// The host names it "<ProgID>.RecentProjectCleaner", as QueryStatus and Exec expect.
				Command command = ((Commands2)_applicationObject.Commands).AddNamedCommand2(_addInInstance, "RecentProjectCleaner", "清除最近项目", "清除最近项目列表", true, 59, ref contextGUIDS,
					(int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
					(int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeButton);
				command.AddControl(toolsPopup.CommandBar, 1);
			}
		}

		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
		}

		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification that the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref Array custom)
		{
		}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref Array custom)
		{
		}
		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnBeginShutdown(ref Array custom)
		{
		}

		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the command's availability is updated</summary>
		/// <param term='commandName'>The name of the command to determine state for.</param>
		/// <param term='neededText'>Text that is needed for the command.</param>
		/// <param term='status'>The state of the command in the user interface.</param>
		/// <param term='commandText'>Text requested by the neededText parameter.</param>
		/// <seealso class='Exec' />
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			// Status is set only when no text is requested; other queries leave it unchanged.
			if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
			{
				// This literal must match the one in Exec; change both together.
				if (commandName == "RecentProjectCleaner.Connect.RecentProjectCleaner")
				{
					status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
				}
			}
		}

		/// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is invoked.</summary>
		/// <param term='commandName'>The name of the command to execute.</param>
		/// <param term='executeOption'>Describes how the command should be run.</param>
		/// <param term='varIn'>Parameters passed from the caller to the command handler.</param>
		/// <param term='varOut'>Parameters passed from the command handler to the caller.</param>
		/// <param term='handled'>Informs the caller if the command was handled or not.</param>
		/// <see cref='Exec' />
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			// Stays false for other command names or execution options, so the host treats them as
			// unhandled.
			handled = false;
			if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				if (commandName == "RecentProjectCleaner.Connect.RecentProjectCleaner")
				{
					DialogResult dr = MessageBox.Show("确定要清除最近项目列表么?", "询问", MessageBoxButtons.YesNo);
					if (dr == DialogResult.Yes)
					{
						Microsoft.Win32.RegistryKey regKeyCU = Microsoft.Win32.Registry.CurrentUser;
						// Every level is opened writable because the final key must allow
						// DeleteValue; a null at any level stops the walk and no values are
						// deleted.
						Microsoft.Win32.RegistryKey regKey = regKeyCU.OpenSubKey("Software", true);
						if (regKey != null)
						{
							regKey = regKey.OpenSubKey("Microsoft", true);
							if (regKey != null)
							{
								regKey = regKey.OpenSubKey("VisualStudio", true);
							}
							if (regKey != null)
							{
								regKey = regKey.OpenSubKey("8.0", true);
							}
							if (regKey != null)
							{
								regKey = regKey.OpenSubKey("ProjectMRUList", true);
							}
							if (regKey != null)
							{
								// GetValueNames returns an array taken before the loop, so
								// deleting values inside it does not disturb the enumeration; an
								// empty list deletes nothing.
								foreach (string keyName in regKey.GetValueNames())
								{
									// Passing false skips a value that is already gone instead of
									// throwing.
									regKey.DeleteValue(keyName, false);
								}
								MessageBox.Show("清除成功,重新启动vs后生效!");
							}
						}

					}

					// Set whether the user chose Yes or No, because the command was consumed
					// either way.
					handled = true;
					return;
				}
			}
		}
	}
}
