using System;
using System.Runtime.InteropServices;
using DRASAREN.Interop;
using Xunit;

/// <summary>
/// The tests' one helper: a control created and connected as a program does it.
/// </summary>
static class Robot
{
	public const string ProgID = "Robot.Simulation.1";
	public const string CLSID = "{ccbd00ff-5dc1-436a-ab85-cf03f97bdcf7}";

	public static OPCServer Connect()
	{
		OPCServer server = new OPCServer();
		server.CreateControl();
		server.Connect(ProgID);
		return server;
	}

	/// <summary>
	/// A new group, named "Cell", on a newly connected server.
	/// </summary>
	public static OPCGroup Group()
	{
		return Connect().OPCGroups.Add("Cell");
	}

	/// <summary>
	/// The HRESULT of the COMException that the call throws.
	/// </summary>
	public static uint Error(Action call)
	{
		return unchecked((uint)Assert.Throws<COMException>(call).ErrorCode);
	}
}
