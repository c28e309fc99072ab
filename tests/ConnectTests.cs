/*
 * Tests drive Connect without a host. Exec runs with a timer that answers its dialogs, QueryStatus
 * results are read back as ints, and OnConnection gets HostObject proxies whose printed calls are
 * captured from the console.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.Win32;
using RecentProjectCleaner;
using Xunit;

public class ConnectTests
{
	const string Command = "RecentProjectCleaner.Connect.RecentProjectCleaner";

	/// <summary>Runs Exec, answering the dialogs that it opens in turn.</summary>
	static bool Exec(string command, params DialogResult[] answers)
	{
		int answered = 0;
		// A Windows Forms timer ticks on this thread's message loop, so it fires while Exec is
		// blocked in a modal dialog; each tick gives every open form the next answer, which closes
		// it.
		Timer timer = new Timer { Interval = 200 };
		// A copy, because closing a form changes OpenForms.
		timer.Tick += delegate { foreach (Form form in new ArrayList(Application.OpenForms)) form.DialogResult = answers[answered++]; };
		timer.Start();
		object varIn = null, varOut = null;
		bool handled = false;
		new Connect().Exec(command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
		timer.Stop();
		// Every answer must have been used, so Yes then OK means exactly two dialogs appeared.
		Assert.Equal(answers.Length, answered);
		return handled;
	}

	static int QueryStatus(Connect connect, string command, vsCommandStatusTextWanted wanted)
	{
		vsCommandStatus status = 0;
		object text = null;
		connect.QueryStatus(command, wanted, ref status, ref text);
		return (int)status;
	}

	[Fact]
	public void ExecClearsTheListOnlyWhenConfirmed()
	{
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\VisualStudio\8.0\ProjectMRUList"))
		{
			key.SetValue("File1", @"C:\a\a.sln");
			key.SetValue("File2", @"C:\b\b.sln");
			// The test expects No to keep both entries and Yes to clear the list, with a second
			// dialog answered OK.
			Assert.True(Exec(Command, DialogResult.No));
			Assert.Equal(2, key.GetValueNames().Length);
			Assert.True(Exec(Command, DialogResult.Yes, DialogResult.OK));
			Assert.Empty(key.GetValueNames());
		}
	}

	[Fact]
	public void OnlyTheAddInsCommandIsAnswered()
	{
		Assert.Equal(0, QueryStatus(new Connect(), "Other", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone));
		// A status of 0 means nothing was set; the test expects no answer when a name text is
		// asked for.
		Assert.Equal(0, QueryStatus(new Connect(), Command, vsCommandStatusTextWanted.vsCommandStatusTextWantedName));
		Assert.False(Exec("Other"));
	}

	[Fact]
	public void UISetupPutsTheCommandOnTheToolsMenu()
	{
		StringWriter calls = new StringWriter();
		Console.SetOut(calls);
		Connect connect = new Connect();
		object dte = new HostObject(typeof(DTE2), "DTE").GetTransparentProxy();
		AddIn addIn = (AddIn)new HostObject(typeof(AddIn), "AddIn").GetTransparentProxy();
		Array custom = null;
		// Nothing is printed in Startup mode, so no host call is made; only UISetup adds the
		// command.
		connect.OnConnection(dte, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
		Assert.Equal("", calls.ToString());
		connect.OnConnection(dte, ext_ConnectMode.ext_cm_UISetup, addIn, ref custom);
		Assert.Contains("AddControl(DTE.get_CommandBars.get_Item(MenuBar).get_Controls.get_Item(Tools).get_CommandBar, 1)", calls.ToString());
		Assert.Equal((int)(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled), QueryStatus(connect, addIn.ProgID + "." + HostObject.CommandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone));
	}
}
