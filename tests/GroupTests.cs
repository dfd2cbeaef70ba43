/*
 * These tests check the group collection and single groups of the simulated server. They cover how
 * defaults pass to new groups, lookup by one-based index, name and server handle, how settings are
 * kept, public groups, synchronous reads and writes, wrapper equality, and the error codes for
 * duplicate, unknown and post-disconnect requests. Robot.Connect and Robot.Group supply a fresh
 * connection or group for each test.
 */
using System;
using DRASAREN.Interop;
using Xunit;

public class GroupTests
{
	[Fact]
	public void ManagesTheGroups()
	{
		OPCServer server = Robot.Connect();
		OPCGroups groups = server.OPCGroups;
		groups.DefaultGroupIsActive = false;
		groups.DefaultGroupUpdateRate = 250;
		groups.DefaultGroupDeadband = 2.5f;
		groups.DefaultGroupLocaleID = 1031;
		groups.DefaultGroupTimeBias = 60;
		OPCGroup arm = groups.Add("Arm");
		OPCGroup other = groups.Add();
		Assert.Equal(new object[] { false, 250, 2.5f, 1031, 60 }, new object[] { arm.IsActive, arm.UpdateRate, arm.DeadBand, arm.LocaleID, arm.TimeBias });
		// A group added without a name gets a generated one; as the second group here, it is
		// Group2.
		Assert.Equal("Group2", other.Name);
		Assert.Equal(2, groups.Count);
		Assert.Equal("Arm", groups[1].Name);
		Assert.Equal("Group2", groups["Group2"].Name);
		Assert.Equal("Arm", groups.GetOPCGroup(arm.ServerHandle).Name);
		Assert.Equal(other, groups.GetOPCGroup("Group2"));
		string names = "";
		foreach (OPCGroup group in groups)
		{
			names += group.Name + ";";
		}
		Assert.Equal("Arm;Group2;", names);
		Assert.Same(server, groups.Parent);
		groups.Remove("Arm");
		// Removing Arm shifts Group2 down to the first one-based index.
		Assert.Equal("Group2", groups[1].Name);
		groups.RemoveAll();
		Assert.Equal(0, groups.Count);
	}

	[Fact]
	public void KeepsTheGroupSettings()
	{
		OPCGroup group = Robot.Group();
		group.Name = "Welding";
		group.IsActive = false;
		group.IsSubscribed = true;
		group.ClientHandle = 7;
		group.LocaleID = 1031;
		group.TimeBias = -30;
		group.DeadBand = 5f;
		group.UpdateRate = 100;
		Assert.Equal(new object[] { "Welding", false, true, 7, 1031, -30, 5f, 100, false }, new object[] { group.Name, group.IsActive, group.IsSubscribed, group.ClientHandle, group.LocaleID, group.TimeBias, group.DeadBand, group.UpdateRate, group.IsPublic });
		// The first group of a fresh connection gets server handle 1.
		Assert.Equal(1, group.ServerHandle);
		Assert.Same(group.Parent, group.Parent.OPCGroups.Parent);
		Assert.Equal(group, group.OPCItems.Parent);
	}

	[Fact]
	public void ConnectsPublicGroups()
	{
		OPCServer server = Robot.Connect();
		Assert.Equal(new[] { "RobotArm" }, server.PublicGroupNames);
		OPCGroup group = server.OPCGroups.ConnectPublicGroup("RobotArm");
		Assert.True(group.IsPublic);
		// A connected public group arrives with its items already in place; its second item is
		// Robot.Arm.Enabled.
		Assert.Equal("Robot.Arm.Enabled", group.OPCItems[2].ItemID);
		server.OPCGroups.RemovePublicGroup("RobotArm");
		Assert.Equal(0, server.OPCGroups.Count);
	}

	[Fact]
	public void ReadsTheGroup()
	{
		OPCGroup group = Robot.Group();
		int[] handles, errors;
		group.OPCItems.AddItems(2, new[] { "Robot.Gripper.Force", "Robot.Status.Program" }, new[] { 1, 2 }, out handles, out errors);
		object[] values;
		int[] qualities;
		DateTime[] timeStamps;
		// The overloads differ only in which optional outputs they fill. A device read gives both
		// items one shared timestamp.
		group.SyncRead(OPCDataSource.OPCDevice, 2, handles, out values, out errors, out qualities, out timeStamps);
		Assert.Equal(new object[] { 12.5f, "idle" }, values);
		Assert.Equal(new[] { 192, 192 }, qualities);
		Assert.Equal(timeStamps[0], timeStamps[1]);
		group.SyncRead(OPCDataSource.OPCCache, 2, handles, out values, out errors, out qualities);
		Assert.Equal(new[] { 192, 192 }, qualities);
		group.SyncRead(OPCDataSource.OPCCache, 2, handles, out values, out errors, out timeStamps);
		Assert.Equal(2, timeStamps.Length);
		group.SyncRead(OPCDataSource.OPCCache, 2, handles, out values, out errors);
		Assert.Equal(new object[] { 12.5f, "idle" }, values);
		Assert.Equal(new[] { 0, 0 }, errors);
	}

	[Fact]
	public void WritesTheGroup()
	{
		OPCGroup group = Robot.Group();
		int[] handles, errors;
		group.OPCItems.AddItems(2, new[] { "Robot.Arm.Position", "Robot.Status.Program" }, new[] { 1, 2 }, out handles, out errors);
		// Values are converted to the item's type, so the string "90.5" is stored and read back as
		// the number 90.5.
		group.SyncWrite(2, handles, new object[] { "90.5", "weld" }, out errors);
		Assert.Equal(new[] { 0, 0 }, errors);
		object[] values;
		group.SyncRead(OPCDataSource.OPCDevice, 2, handles, out values, out errors);
		Assert.Equal(new object[] { 90.5, "weld" }, values);
	}

	[Fact]
	public void ComparesWrappers()
	{
		OPCServer server = Robot.Connect();
		OPCGroup group = server.OPCGroups.Add("Cell");
		OPCItem item = group.OPCItems.AddItem("Robot.Arm.Position", 1);
		Assert.True(server.OPCGroups == server.OPCGroups);
		// Wrappers for the same group, reached by index, by name or kept from Add, compare equal
		// and share a hash code.
		Assert.True(server.OPCGroups[1] == group && group.Equals(server.OPCGroups["Cell"]));
		Assert.Equal(group.GetHashCode(), server.OPCGroups[1].GetHashCode());
		Assert.True(group.OPCItems == group.OPCItems);
		Assert.True(group.OPCItems[1] == item && item.Equals(group.OPCItems.GetOPCItem(item.ServerHandle)));
		Assert.Equal(item.GetHashCode(), group.OPCItems[1].GetHashCode());
		Assert.True(server.OPCGroups.Add("Other") != group);
		// Adding the same item ID again gives a new, unequal item.
		Assert.True(group.OPCItems.AddItem("Robot.Arm.Position", 2) != item);
		// Collections from two separate connections never compare equal.
		Assert.False(Robot.Connect().OPCGroups.Equals(server.OPCGroups));
	}

	[Fact]
	public void RefusesDuplicateAndUnknownGroups()
	{
		OPCServer server = Robot.Connect();
		OPCGroup group = server.OPCGroups.Add("Cell");
		server.OPCGroups.Add("Other");
		Assert.Equal(0xC004000C, Robot.Error(() => server.OPCGroups.Add("Cell")));
		// Renaming a group to a name already in use fails like adding one, with
		// OPC_E_DUPLICATENAME.
		Assert.Equal(0xC004000C, Robot.Error(() => group.Name = "Other"));
		Assert.Equal(0x80070057, Robot.Error(() => server.OPCGroups.GetOPCGroup(99)));
		Assert.Equal(0x80070057, Robot.Error(() => server.OPCGroups.Remove("Nobody")));
		// RemovePublicGroup refuses a private group with E_INVALIDARG.
		Assert.Equal(0x80070057, Robot.Error(() => server.OPCGroups.RemovePublicGroup("Cell")));
		server.Disconnect();
		Assert.Equal(0, server.OPCGroups.Count);
		// After Disconnect the collection is empty, and adding a group fails with E_FAIL because
		// no server is connected.
		Assert.Equal(0x80004005, Robot.Error(() => server.OPCGroups.Add("Cell")));
	}
}
