// A plain stand-in for Visual Studio 2005, the add-in's host, which can't run here: it loads the
// add-in as the host does, prints each call that the add-in makes on it, then clicks its command.
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using RecentProjectCleaner;

/// <summary>Stands in for any of the host's objects, such as DTE2 and AddIn.</summary>
public class HostObject : RealProxy, IRemotingTypeInfo
{
	/// <summary>The name passed to AddNamedCommand2.</summary>
	public static string CommandName;

	private string _name;

	public HostObject(Type type, string name) : base(type.IsInterface ? type : typeof(MarshalByRefObject))
	{
		_name = name;
	}

	public string TypeName { get; set; }

	public bool CanCastTo(Type fromType, object o)
	{
		return true;
	}

	public override IMessage Invoke(IMessage msg)
	{
		IMethodCallMessage call = (IMethodCallMessage)msg;
		MethodInfo method = (MethodInfo)call.MethodBase;
		string[] args = new string[call.ArgCount];
		for (int i = 0; i < args.Length; i++)
		{
			object arg = call.Args[i];
			args[i] = RemotingServices.IsTransparentProxy(arg) ? ((HostObject)RemotingServices.GetRealProxy(arg))._name : Convert.ToString(arg);
		}
		string member = method.Name + (args.Length == 0 ? "" : "(" + string.Join(", ", args) + ")");
		Console.WriteLine(method.DeclaringType.Name + "." + member);
		// Records only the second argument as the command name, while the real AddNamedCommand2
		// creates a command in the host.
		if (method.Name == "AddNamedCommand2")
		{
			CommandName = args[1];
		}
		object result = null;
		if (method.Name == "get_ProgID")
		{
			result = typeof(Connect).FullName;
		}
		else if (method.ReturnType != typeof(void))
		{
			result = new HostObject(method.ReturnType, _name + "." + member).GetTransparentProxy();
		}
		return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
	}
}

public static class Program
{
	public static void Main()
	{
		Connect connect = new Connect();
		AddIn addIn = (AddIn)new HostObject(typeof(AddIn), "AddIn").GetTransparentProxy();
		Array custom = new object[0];
		connect.OnConnection(new HostObject(typeof(DTE2), "DTE").GetTransparentProxy(), ext_ConnectMode.ext_cm_UISetup, addIn, ref custom);
		connect.OnStartupComplete(ref custom);

		string commandName = addIn.ProgID + "." + HostObject.CommandName;
		vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
		object commandText = null, varIn = null, varOut = null;
		connect.QueryStatus(commandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
		Console.WriteLine("QueryStatus({0}): {1}", commandName, status);
		if ((status & vsCommandStatus.vsCommandStatusEnabled) != 0)
		{
			bool handled = false;
			connect.Exec(commandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			Console.WriteLine("handled " + handled);
		}

		connect.OnBeginShutdown(ref custom);
		connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
	}
}
