/*
 * Tests the OPCServer wrapper, an AxHost whose members throw until CreateControl creates the
 * automation object and AttachInterfaces finds the server interfaces on it. Once the server is
 * connected through Robot.Connect, the tests check the status it reports, the client settings it
 * keeps, its error texts and item properties, logon and logoff, and the ServerShutDown event.
 * Failures surface as exceptions whose codes Robot.Error returns for comparison. A failed connect
 * leaves an existing connection running.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DRASAREN.Interop;
using Xunit;

public class OPCServerTests
{
	[Fact]
	public void MembersThrowBeforeTheControlIsCreated()
	{
		OPCServer server = new OPCServer();
		// No control has been created yet, so AxHost refuses the call.
		Assert.Throws<AxHost.InvalidActiveXStateException>(() => server.GetOPCServers());
	}

	[Fact]
	public void CreateControlCreatesTheAutomationObject()
	{
		OPCServer server = new OPCServer();
		server.CreateControl();
		Assert.NotNull(server.GetOcx());
		Assert.Equal(OPCServerState.OPCDisconnected, server.ServerState);
	}

	[Fact]
	public void AControlWithoutTheServerInterfacesStaysInactive()
	{
		// A plain object lacks the server interfaces, so attaching leaves the control in the same
		// state as one never created.
		OPCServer server = new ControlOf(new object());
		Assert.Throws<AxHost.InvalidActiveXStateException>(() => server.GetOPCServers());
	}

	/// <summary>
	/// A control whose created object is the one given, as AxHost hands it to AttachInterfaces.
	/// </summary>
	private class ControlOf : OPCServer
	{
		public ControlOf(object control)
		{
			// The field is set first because AttachInterfaces works on the object AxHost holds
			// there, so the given object takes the place of a created one.
			typeof(AxHost).GetField("ocx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, control);
			AttachInterfaces();
		}
	}

	[Fact]
	public void ListsTheServers()
	{
		OPCServer server = new OPCServer();
		server.CreateControl();
		Assert.Equal(new[] { Robot.ProgID }, server.GetOPCServers());
		// Naming the local machine lists the same servers as the parameterless call.
		Assert.Equal(new[] { Robot.ProgID }, server.GetOPCServers(Environment.MachineName));
	}

	[Fact]
	public void ConnectsAndDisconnects()
	{
		OPCServer server = Robot.Connect();
		Assert.Equal(OPCServerState.OPCRunning, server.ServerState);
		server.Disconnect();
		Assert.Equal(OPCServerState.OPCDisconnected, server.ServerState);
		// Connect after Disconnect reconnects, and the node given is kept in ServerNode.
		server.Connect(Robot.ProgID, "localhost");
		Assert.Equal("localhost", server.ServerNode);
		// ConnectViaCLSID works on an already connected server and resolves to the same ProgID; an
		// empty node string also connects.
		server.ConnectViaCLSID(Robot.CLSID);
		Assert.Equal(Robot.ProgID, server.ServerName);
		server.ConnectViaCLSID(Robot.CLSID, "");
		Assert.Equal(OPCServerState.OPCRunning, server.ServerState);
	}

	[Fact]
	public void ReportsTheServerStatus()
	{
		OPCServer server = Robot.Connect();
		// StartTime must lie within the last minute and no later than CurrentTime, while
		// LastUpdateTime stays at default(DateTime).
		Assert.InRange(server.StartTime, DateTime.Now.AddMinutes(-1), server.CurrentTime);
		Assert.Equal(default(DateTime), server.LastUpdateTime);
		// The three version parts, joined with dots, must read 1.0.1.
		Assert.Equal("1.0.1", server.MajorVersion + "." + server.MinorVersion + "." + server.BuildNumber);
		Assert.Contains("simulation", server.VendorInfo);
		Assert.Equal(OPCServerState.OPCRunning, server.ServerState);
		Assert.Equal(Robot.ProgID, server.ServerName);
		Assert.Equal("", server.ServerNode);
		Assert.Equal(-1, server.Bandwidth);
	}

	[Fact]
	public void KeepsTheClientSettings()
	{
		OPCServer server = Robot.Connect();
		server.ClientName = "cell 4";
		server.LocaleID = 1031;
		Assert.Equal("cell 4", server.ClientName);
		Assert.Equal(1031, server.LocaleID);
		// The LocaleID set above is one of the IDs listed here; an unlisted one is refused in
		// RefusesBadSettingsAndIDs.
		Assert.Equal(new[] { 1033, 1031 }, server.QueryAvailableLocaleIDs());
	}

	[Fact]
	public void GivesErrorTexts()
	{
		OPCServer server = Robot.Connect();
		Assert.Equal("The property ID is not valid for the item.", server.GetErrorString(unchecked((int)0xC0040203)));
	}

	[Fact]
	public void GivesItemProperties()
	{
		OPCServer server = Robot.Connect();
		int count;
		int[] ids;
		string[] descriptions;
		short[] types;
		server.QueryAvailableProperties("Robot.Gripper.Mode", out count, out ids, out descriptions, out types);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 7, 8 }, ids);
		Assert.Equal(new short[] { 2, 12, 2, 7, 3, 3, 12 }, types);
		// descriptions is zero-based, so index 1 belongs to property ID 2.
		Assert.Equal("Item Value", descriptions[1]);
		object[] values;
		int[] errors;
		server.GetItemProperties("Robot.Gripper.Mode", 3, new[] { 1, 3, 8 }, out values, out errors);
		Assert.Equal(new object[] { (short)2, (short)192 }, new[] { values[0], values[1] });
		// values[2] arrives as a 1-based array and is copied to a zero-based one so it can be
		// compared with the expected pair.
		Assert.Equal(new object[] { "Open", "Closed" }, Util.CreateZeroBasedArray((Array)values[2], typeof(object)));
		Assert.Equal(new[] { 0, 0, 0 }, errors);
		string[] itemIDs;
		// Property 2 maps back to the item ID itself, while property 1 has no item ID and gets an
		// empty string and an error.
		server.LookupItemIDs("Robot.Gripper.Mode", 2, new[] { 2, 1 }, out itemIDs, out errors);
		Assert.Equal(new[] { "Robot.Gripper.Mode", "" }, itemIDs);
		Assert.Equal(new[] { 0, unchecked((int)0xC0040203) }, errors);
	}

	[Fact]
	public void LogsOnAndOff()
	{
		OPCServer server = Robot.Connect();
		Assert.True(server.SecPrivAvailable);
		Assert.True(server.Logon("operator", "robot"));
		server.Logoff();
	}

	[Fact]
	public void SwitchesTracing()
	{
		OPCServer server = Robot.Connect();
		server.EnableCOMTracing = true;
		Assert.True(server.EnableCOMTracing);
	}

	[Fact]
	public void TellsOfAShutDown()
	{
		OPCServer server = Robot.Connect();
		string reason = null;
		// The handler records the reason; the shutdown is triggered by calling ShutDown on the
		// created object cast to AutomationServer.
		server.ServerShutDown += r => reason = r;
		((DRASAREN.Interop.Stubs.AutomationServer)server.GetOcx()).ShutDown("maintenance");
		// The reason arrives unchanged and the wrapper ends up disconnected.
		Assert.Equal("maintenance", reason);
		Assert.Equal(OPCServerState.OPCDisconnected, server.ServerState);
	}

	[Fact]
	public void RefusesUnknownServersAndNodes()
	{
		OPCServer server = Robot.Connect();
		Assert.Equal(0x800401F3, Robot.Error(() => server.Connect("No.Such.Server")));
		Assert.Equal(0x80040154, Robot.Error(() => server.ConnectViaCLSID(Guid.NewGuid().ToString())));
		Assert.Equal(0x800706BA, Robot.Error(() => server.Connect(Robot.ProgID, "plc-17")));
		Assert.Equal(0x800706BA, Robot.Error(() => server.GetOPCServers("plc-17")));
		// None of the failed connects disturbed the running connection.
		Assert.Equal(OPCServerState.OPCRunning, server.ServerState);
		server.Disconnect();
		// After Disconnect, status properties throw instead of returning a value.
		Assert.Equal(0x80004005, Robot.Error(() => server.VendorInfo.ToString()));
		Assert.Equal(0x80004005, Robot.Error(() => server.StartTime.ToString()));
	}

	[Fact]
	public void RefusesBadSettingsAndIDs()
	{
		OPCServer server = Robot.Connect();
		// A refused LocaleID leaves the previous setting in place.
		Assert.Equal(0x80070057, Robot.Error(() => server.LocaleID = 1036));
		Assert.Equal(1033, server.LocaleID);
		Assert.Equal(0x80070057, Robot.Error(() => server.GetErrorString(12345)));
		// An unknown item ID makes the whole call throw, whereas an invalid property ID on a known
		// item only sets that entry's error.
		Assert.Equal(0xC0040007, Robot.Error(() => server.GetItemProperties("Robot.Leg", 1, new[] { 1 }, out _, out _)));
		object[] values;
		int[] errors;
		server.GetItemProperties("Robot.Status.Cycles", 2, new[] { 2, 7 }, out values, out errors);
		Assert.Equal(new[] { 0, unchecked((int)0xC0040203) }, errors);
		// A wrong password makes Logon return false instead of throwing.
		Assert.False(server.Logon("operator", "wrong"));
	}
}
