/*
 * Exercises the OPCItems collection and single OPCItem objects of a group from Robot.Group(). The
 * tests cover adding items with collection defaults or per-call data types and access paths,
 * validating, removing and changing items, reading their attributes, and reading and writing
 * values from device or cache. In these tests the first item added always gets server handle 1,
 * and the indexer is 1-based by position. Failures are checked through the per-item error arrays
 * the calls fill, and through the codes Robot.Error returns for calls that throw.
 */
using System;
using DRASAREN.Interop;
using Xunit;

public class ItemTests
{
	[Fact]
	public void AddsItems()
	{
		OPCGroup group = Robot.Group();
		OPCItems items = group.OPCItems;
		items.DefaultRequestedDataType = 8;
		items.DefaultAccessPath = "Bus2";
		items.DefaultIsActive = false;
		// AddItem copies the collection defaults set just above into the new item, as the next
		// assertion checks, and the item becomes server handle 1.
		OPCItem position = items.AddItem("Robot.Arm.Position", 10);
		Assert.Equal(new object[] { (short)8, "Bus2", false }, new object[] { position.RequestedDataType, position.AccessPath, position.IsActive });
		int[] handles, errors;
		// Each optional array overrides only its own setting: this call gives both data type 3 and
		// access path Bus1, the next gives only a data type (access path falls back to Bus2), and
		// the third gives only an access path (data type falls back to 8).
		items.AddItems(1, new[] { "Robot.Arm.Enabled" }, new[] { 11 }, out handles, out errors, new short[] { 3 }, new[] { "Bus1" });
		items.AddItems(1, new[] { "Robot.Gripper.Force" }, new[] { 12 }, out handles, out errors, new short[] { 5 });
		items.AddItems(1, new[] { "Robot.Gripper.Mode" }, new[] { 13 }, out handles, out errors, new[] { "Bus1" });
		// Server handles keep counting across calls: position took 1 and the three single adds
		// took 2 to 4, so this pair gets 5 and 6.
		items.AddItems(2, new[] { "Robot.Status.Cycles", "Robot.Status.Program" }, new[] { 14, 15 }, out handles, out errors);
		Assert.Equal(new[] { 5, 6 }, handles);
		Assert.Equal(6, items.Count);
		// GetOPCItem looks up by server handle, while the indexer used below is 1-based by
		// position.
		Assert.Equal("Robot.Status.Program", items.GetOPCItem(6).ItemID);
		Assert.Equal(new object[] { (short)3, "Bus1" }, new object[] { items[2].RequestedDataType, items[2].AccessPath });
		Assert.Equal(new object[] { (short)5, "Bus2" }, new object[] { items[3].RequestedDataType, items[3].AccessPath });
		Assert.Equal(new object[] { (short)8, "Bus1" }, new object[] { items[4].RequestedDataType, items[4].AccessPath });
		int sum = 0;
		foreach (OPCItem item in items)
		{
			sum += item.ClientHandle;
		}
		// Client handles 10 through 15 sum to 75, so the enumeration visits each of the six items
		// exactly once.
		Assert.Equal(75, sum);
		Assert.Equal(group, items[1].Parent);
	}

	[Fact]
	public void ValidatesItems()
	{
		OPCItems items = Robot.Group().OPCItems;
		string[] ids = { "Robot.Arm.Position", "Robot.Arm" };
		int[] errors;
		// The count argument limits how many IDs are checked: 2 checks both entries here, and 1
		// checks only the first, so each later call validates Robot.Arm.Position alone.
		items.Validate(2, ids, out errors);
		Assert.Equal(new[] { 0, unchecked((int)0xC0040007) }, errors);
		items.Validate(1, ids, out errors, new short[] { 7 });
		Assert.Equal(new[] { unchecked((int)0xC0040004) }, errors);
		// An unknown access path does not fail validation, whereas a requested data type of 7 did.
		items.Validate(1, ids, out errors, new[] { "Bus9" });
		Assert.Equal(new[] { 0 }, errors);
		items.Validate(1, ids, out errors, new short[] { 11 }, new[] { "Bus1" });
		Assert.Equal(new[] { 0 }, errors);
		// Validate only checks; none of these calls added an item.
		Assert.Equal(0, items.Count);
	}

	[Fact]
	public void RemovesItems()
	{
		OPCItems items = Robot.Group().OPCItems;
		int[] handles, errors;
		items.AddItems(3, new[] { "Robot.Arm.Position", "Robot.Arm.Enabled", "Robot.Gripper.Mode" }, new[] { 1, 2, 3 }, out handles, out errors);
		// Removing handles[0] and handles[2] leaves the middle item, and the indexer renumbers it
		// to position 1.
		items.Remove(2, new[] { handles[0], handles[2] }, out errors);
		Assert.Equal(new[] { 0, 0 }, errors);
		Assert.Equal(1, items.Count);
		Assert.Equal("Robot.Arm.Enabled", items[1].ItemID);
	}

	[Fact]
	public void ChangesItems()
	{
		OPCItems items = Robot.Group().OPCItems;
		int[] handles, errors;
		items.AddItems(2, new[] { "Robot.Arm.Position", "Robot.Arm.Enabled" }, new[] { 1, 2 }, out handles, out errors);
		items.SetActive(2, handles, false, out errors);
		items.SetClientHandles(2, handles, new[] { 20, 21 }, out errors);
		items.SetDataTypes(2, handles, new[] { 8, 2 }, out errors);
		// errors is overwritten by each Set call, so only the SetDataTypes result is checked here.
		Assert.Equal(new[] { 0, 0 }, errors);
		Assert.Equal(new object[] { false, 21, (short)2 }, new object[] { items[1].IsActive, items[2].ClientHandle, items[2].RequestedDataType });
		object value;
		// A device read succeeds even though the item was just made inactive, and with requested
		// type 8 the value comes back as the string "0".
		items[1].Read(OPCDataSource.OPCDevice, out value);
		Assert.Equal("0", value);
	}

	[Fact]
	public void HasItemAttributes()
	{
		OPCItems items = Robot.Group().OPCItems;
		OPCItem mode = items.AddItem("Robot.Gripper.Mode", 3);
		OPCItem force = items.AddItem("Robot.Gripper.Force", 4);
		// Without collection defaults an item has an empty access path and requested data type 0;
		// as the first item it gets server handle 1.
		Assert.Equal(new object[] { "Robot.Gripper.Mode", "", 3, (short)2, (short)0, true, 3, 1 }, new object[] { mode.ItemID, mode.AccessPath, mode.AccessRights, mode.CanonicalDataType, mode.RequestedDataType, mode.IsActive, mode.ClientHandle, mode.ServerHandle });
		// EUInfo is a 1-based array, hence GetValue(1) and GetValue(2) for its two entries.
		Assert.Equal(new object[] { (short)2, "Open", "Closed" }, new object[] { mode.EUType, ((Array)mode.EUInfo).GetValue(1), ((Array)mode.EUInfo).GetValue(2) });
		Assert.Equal(new object[] { (short)1, 1, 100.0 }, new object[] { force.EUType, force.AccessRights, ((Array)force.EUInfo).GetValue(2) });
		// Value and Quality stay at null and 0 until a read fills them; the parameterless Read
		// updates these properties and TimeStamp.
		Assert.Equal(new object[] { null, 0 }, new object[] { mode.Value, mode.Quality });
		mode.Read(OPCDataSource.OPCDevice);
		Assert.Equal(new object[] { (short)0, 192 }, new object[] { mode.Value, mode.Quality });
		Assert.InRange(mode.TimeStamp, DateTime.Now.AddMinutes(-1), DateTime.Now);
	}

	[Fact]
	public void ReadsOneItem()
	{
		OPCServer server = Robot.Connect();
		OPCItem item = server.OPCGroups.Add("Cell").OPCItems.AddItem("Robot.Status.Program", 1);
		object value;
		int quality;
		DateTime timeStamp;
		// Read has overloads for any subset of value, quality and timestamp; a device read stamps
		// the value with the server StartTime to within a millisecond.
		item.Read(OPCDataSource.OPCDevice, out value, out quality, out timeStamp);
		Assert.Equal(new object[] { "idle", 192 }, new object[] { value, quality });
		Assert.Equal(server.StartTime, timeStamp, TimeSpan.FromMilliseconds(1));
		item.Read(OPCDataSource.OPCCache, out quality, out timeStamp);
		Assert.Equal(192, quality);
		item.Read(OPCDataSource.OPCCache, out value, out timeStamp);
		item.Read(OPCDataSource.OPCCache, out value, out quality);
		Assert.Equal("idle", value);
		item.Read(OPCDataSource.OPCDevice, out value);
		item.Read(OPCDataSource.OPCDevice, out quality);
		item.Read(OPCDataSource.OPCDevice, out timeStamp);
		item.Read(OPCDataSource.OPCDevice);
		// timeStamp here comes from the last device read that returned one.
		Assert.Equal(server.StartTime, timeStamp, TimeSpan.FromMilliseconds(1));
	}

	[Fact]
	public void WritesOneItem()
	{
		OPCItem item = Robot.Group().OPCItems.AddItem("Robot.Arm.Enabled", 1);
		item.Write(true);
		object value;
		item.Read(OPCDataSource.OPCDevice, out value);
		Assert.Equal(true, value);
	}

	[Fact]
	public void ReportsErrorsPerItem()
	{
		OPCGroup group = Robot.Group();
		int[] handles, errors;
		// Each entry gets its own error while the good first entry is still added: an empty ID, an
		// unknown ID and requested data type 17 each fail, and every failed entry gets handle 0.
		group.OPCItems.AddItems(4, new[] { "Robot.Arm.Position", "", "Robot.Arm.Wrist", "Robot.Arm.Enabled" }, new[] { 1, 2, 3, 4 }, out handles, out errors, new short[] { 0, 0, 0, 17 });
		Assert.Equal(new[] { 0, unchecked((int)0xC0040008), unchecked((int)0xC0040007), unchecked((int)0xC0040004) }, errors);
		Assert.Equal(new[] { 1, 0, 0, 0 }, handles);
		// The single-item AddItem throws instead of filling an error array.
		Assert.Equal(0xC0040007, Robot.Error(() => group.OPCItems.AddItem("Robot.Arm.Wrist", 1)));
		OPCItem force = group.OPCItems.AddItem("Robot.Gripper.Force", 2);
		// Handle 1 is Robot.Arm.Position, the only entry added above, and writing "fast" to it
		// fails with the same code as a bad data type. The write to force, whose AccessRights read
		// 1, fails on its own, and 42 matches no handle.
		group.SyncWrite(3, new[] { 1, force.ServerHandle, 42 }, new object[] { "fast", 50.0, 1.0 }, out errors);
		Assert.Equal(new[] { unchecked((int)0xC0040004), unchecked((int)0xC0040006), unchecked((int)0xC0040001) }, errors);
		// A single-item Write raises the same code as an exception.
		Assert.Equal(0xC0040006, Robot.Error(() => force.Write(50.0)));
		object[] values;
		group.SyncRead(OPCDataSource.OPCDevice, 2, new[] { 42, 1 }, out values, out errors);
		Assert.Equal(new[] { unchecked((int)0xC0040001), 0 }, errors);
		// The unknown handle yields a null value while the valid one still reads 0.0.
		Assert.Equal(new object[] { null, 0.0 }, values);
		group.OPCItems.Remove(1, new[] { 42 }, out errors);
		// Removing an unknown handle reports the error per entry rather than throwing.
		Assert.Equal(new[] { unchecked((int)0xC0040001) }, errors);
	}

	[Fact]
	public void ReadsInactiveItemsOutOfServiceFromCacheOnly()
	{
		OPCGroup group = Robot.Group();
		OPCItem item = group.OPCItems.AddItem("Robot.Arm.Position", 1);
		int quality;
		item.IsActive = false;
		item.Read(OPCDataSource.OPCCache, out quality);
		// A cache read of an inactive item yields quality 28, while a device read still yields
		// 192.
		Assert.Equal(28, quality);
		item.Read(OPCDataSource.OPCDevice, out quality);
		Assert.Equal(192, quality);
		item.IsActive = true;
		// An inactive group has the same effect on its active items, and the cache read also
		// updates the Quality property.
		group.IsActive = false;
		item.Read(OPCDataSource.OPCCache, out quality);
		Assert.Equal(28, quality);
		Assert.Equal(28, item.Quality);
	}
}
