/*
 * These tests drive a group's asynchronous read, write, refresh and cancel calls, and the
 * data-change events of subscribed groups, against the simulated robot server. Each test registers
 * a handler that copies the event's arguments into an array and sets a ManualResetEvent. It then
 * starts the call, waits up to five seconds for the signal and compares the copied arguments with
 * the expected values. The final GC.KeepAlive calls keep each group reachable until the assertions
 * have run, so it cannot be collected while its events are still awaited.
 */
using System;
using System.Threading;
using DRASAREN.Interop;
using Xunit;

public class AsyncTests
{
	[Fact]
	public void ReadsAsynchronously()
	{
		OPCGroup group = Robot.Group();
		// A 20 ms update rate lets the server handle the queued request soon after the call.
		group.UpdateRate = 20;
		int[] handles, errors;
		group.OPCItems.AddItems(2, new[] { "Robot.Gripper.Force", "Robot.Status.Program" }, new[] { 5, 6 }, out handles, out errors);
		ManualResetEvent done = new ManualResetEvent(false);
		object[] result = null;
		group.ASyncReadComplete += (transactionID, count, clientHandles, values, qualities, timeStamps, itemErrors) =>
		{
			// Event arrays are indexed from zero here, so clientHandles[1] is the second item's
			// handle (6) and values[0] is the force (12.5f).
			result = new object[] { transactionID, count, clientHandles[1], values[0], values[1], qualities[1], itemErrors[0] };
			done.Set();
		};
		int cancelID;
		// Transaction ID 41 must come back as the first event argument; the handles passed in are
		// the server handles returned by AddItems.
		group.ASyncRead(2, handles, out errors, 41, out cancelID);
		Assert.True(done.WaitOne(5000));
		// The expected values come from the simulation: force 12.5f, program "idle", quality 192
		// and error 0 for the first item.
		Assert.Equal(new object[] { 41, 2, 6, 12.5f, "idle", 192, 0 }, result);
		GC.KeepAlive(group);
	}

	[Fact]
	public void WritesAsynchronously()
	{
		OPCGroup group = Robot.Group();
		group.UpdateRate = 20;
		OPCItem item = group.OPCItems.AddItem("Robot.Arm.Position", 9);
		ManualResetEvent done = new ManualResetEvent(false);
		object[] result = null;
		group.ASyncWriteComplete += (transactionID, count, clientHandles, itemErrors) =>
		{
			result = new object[] { transactionID, count, clientHandles[0], itemErrors[0] };
			done.Set();
		};
		int[] errors;
		int cancelID;
		group.ASyncWrite(1, new[] { item.ServerHandle }, new object[] { 180.0 }, out errors, 42, out cancelID);
		Assert.True(done.WaitOne(5000));
		Assert.Equal(new object[] { 42, 1, 9, 0 }, result);
		object value;
		// Reading from the device rather than the cache confirms the asynchronous write actually
		// reached the simulated value.
		item.Read(OPCDataSource.OPCDevice, out value);
		Assert.Equal(180.0, value);
		GC.KeepAlive(group);
	}

	[Fact]
	public void RefreshesAsynchronously()
	{
		OPCGroup group = Robot.Group();
		group.UpdateRate = 20;
		group.OPCItems.AddItem("Robot.Arm.Enabled", 3);
		ManualResetEvent done = new ManualResetEvent(false);
		object[] result = null;
		group.DataChange += (transactionID, count, clientHandles, values, qualities, timeStamps) =>
		{
			result = new object[] { transactionID, count, clientHandles[0], values[0] };
			done.Set();
		};
		int cancelID;
		// A refresh reports through DataChange, not through a completion event, and carries its
		// own transaction ID 43; subscription updates carry 0, as the next test shows.
		group.ASyncRefresh(OPCDataSource.OPCCache, 43, out cancelID);
		Assert.True(done.WaitOne(5000));
		Assert.Equal(new object[] { 43, 1, 3, false }, result);
		GC.KeepAlive(group);
	}

	[Fact]
	public void CancelsAsynchronously()
	{
		OPCGroup group = Robot.Group();
		group.UpdateRate = 60000;
		OPCItem item = group.OPCItems.AddItem("Robot.Status.Program", 1);
		ManualResetEvent done = new ManualResetEvent(false);
		int cancelled = 0;
		bool written = false;
		group.ASyncCancelComplete += cancelID =>
		{
			cancelled = cancelID;
			done.Set();
		};
		group.ASyncWriteComplete += (transactionID, count, clientHandles, itemErrors) => written = true;
		int[] errors;
		int first, second;
		group.ASyncRead(1, new[] { item.ServerHandle }, out errors, 1, out first);
		group.ASyncWrite(1, new[] { item.ServerHandle }, new object[] { "cancelled" }, out errors, 2, out second);
		group.ASyncCancel(second);
		group.UpdateRate = 20;
		Assert.True(done.WaitOne(5000));
		Assert.Equal(second, cancelled);
		// A cancelled write raises ASyncCancelComplete with its cancel ID instead of
		// ASyncWriteComplete, and leaves the program at "idle".
		Assert.False(written);
		object value;
		item.Read(OPCDataSource.OPCDevice, out value);
		Assert.Equal("idle", value);
		GC.KeepAlive(group);
	}

	[Fact]
	public void SendsChangesToSubscribers()
	{
		OPCServer server = Robot.Connect();
		OPCGroups groups = server.OPCGroups;
		OPCGroup group = groups.Add("Cell");
		group.UpdateRate = 20;
		// This client handle reappears as the group handle in GlobalDataChange, while the item's
		// own handle 4 appears among the client handles.
		group.ClientHandle = 100;
		group.IsSubscribed = true;
		OPCItem item = group.OPCItems.AddItem("Robot.Gripper.Mode", 4);
		ManualResetEvent changed = new ManualResetEvent(false);
		ManualResetEvent global = new ManualResetEvent(false);
		object[] local = null, all = null;
		group.DataChange += (transactionID, count, clientHandles, values, qualities, timeStamps) =>
		{
			local = new object[] { transactionID, count, clientHandles[0], values[0], qualities[0] };
			// Earlier notifications can still carry the old value, so the signal waits for the
			// written value; the int 1 comes back as a short.
			if (values[0].Equals((short)1))
			{
				changed.Set();
			}
		};
		groups.GlobalDataChange += (transactionID, groupHandle, count, clientHandles, values, qualities, timeStamps) =>
		{
			all = new object[] { transactionID, groupHandle, count, clientHandles[0], values[0], qualities[0] };
			if (values[0].Equals((short)1))
			{
				global.Set();
			}
		};
		DateTime before = DateTime.Now;
		item.Write(1);
		Assert.True(changed.WaitOne(5000) && global.WaitOne(5000));
		Assert.Equal(new object[] { 0, 1, 4, (short)1, 192 }, local);
		Assert.Equal(new object[] { 0, 100, 1, 4, (short)1, 192 }, all);
		// LastUpdateTime must fall between the write and the assertion, so the change notification
		// has to update it.
		Assert.InRange(server.LastUpdateTime, before, DateTime.Now);
		GC.KeepAlive(group);
		GC.KeepAlive(groups);
	}

	[Fact]
	public void SendsNoChangesFromInactiveOrUnsubscribedGroups()
	{
		OPCGroups groups = Robot.Connect().OPCGroups;
		// Set before Add so both new groups take the 20 ms rate.
		groups.DefaultGroupUpdateRate = 20;
		OPCGroup inactive = groups.Add("Inactive");
		OPCGroup unsubscribed = groups.Add("Unsubscribed");
		inactive.IsActive = false;
		inactive.IsSubscribed = true;
		int changes = 0;
		foreach (OPCGroup group in new[] { inactive, unsubscribed })
		{
			group.OPCItems.AddItem("Robot.Arm.Position", 1).Write(10.0);
			group.DataChange += (transactionID, count, clientHandles, values, qualities, timeStamps) => changes++;
		}
		// The 200 ms wait spans about ten update periods, giving either group ample chance to
		// raise a change if it wrongly did so.
		Thread.Sleep(200);
		Assert.Equal(0, changes);
		GC.KeepAlive(inactive);
		GC.KeepAlive(unsubscribed);
	}

	[Fact]
	public void RefusesRefreshOfInactiveGroupsAndUnknownCancels()
	{
		OPCGroup group = Robot.Group();
		int cancelID;
		// Cancelling an ID that was never issued fails as a whole call with E_FAIL.
		Assert.Equal(0x80004005, Robot.Error(() => group.ASyncCancel(12)));
		group.IsActive = false;
		Assert.Equal(0x80004005, Robot.Error(() => group.ASyncRefresh(OPCDataSource.OPCCache, 1, out cancelID)));
		int[] errors;
		// Handle 5 was never added, but the read still succeeds as a call; the failure comes back
		// per item as OPC_E_INVALIDHANDLE in errors.
		group.ASyncRead(1, new[] { 5 }, out errors, 1, out cancelID);
		Assert.Equal(new[] { unchecked((int)0xC0040001) }, errors);
	}
}
