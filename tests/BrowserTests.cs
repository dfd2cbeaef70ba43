/*
 * These tests walk the simulated robot's hierarchical address space with a browser: moving through
 * branches, listing branches and leaves, applying filters, and refusing moves to unknown places.
 * The List helper joins whatever the last Show call produced, ending each name with a semicolon.
 */
using System;
using DRASAREN.Interop;
using Xunit;

public class BrowserTests
{
	static string List(OPCBrowser browser)
	{
		string names = "";
		foreach (string name in browser)
		{
			names += name + ";";
		}
		return names;
	}

	[Fact]
	public void WalksToALeafAndBack()
	{
		OPCServer server = Robot.Connect();
		OPCBrowser browser = server.CreateBrowser();
		Assert.Equal(OPCNamespaceTypes.OPCHierarchical, browser.Organization);
		browser.ShowBranches();
		Assert.Equal("Robot;", List(browser));
		browser.MoveDown("Robot");
		browser.ShowBranches();
		// Browser indexing starts at 1, so among the three branches below Robot, index 2 is
		// Gripper.
		Assert.Equal(new object[] { 3, "Gripper" }, new object[] { browser.Count, browser[2] });
		browser.MoveDown("Gripper");
		browser.ShowLeafs();
		Assert.Equal("Force;Mode;", List(browser));
		Assert.Equal("Robot.Gripper", browser.CurrentPosition);
		string itemID = browser.GetItemID(browser[2]);
		Assert.Equal("Robot.Gripper.Mode", server.OPCGroups.Add("Cell").OPCItems.AddItem(itemID, 1).ItemID);
		browser.MoveUp();
		Assert.Equal("Robot", browser.CurrentPosition);
		browser.MoveTo(new[] { "Robot", "Arm" });
		// Position has two access paths, while an item without any gives null rather than an empty
		// array.
		Assert.Equal(new[] { "Bus1", "Bus2" }, browser.GetAccessPaths(browser.GetItemID("Position")));
		Assert.Null(browser.GetAccessPaths("Robot.Arm.Enabled"));
		browser.MoveToRoot();
		Assert.Equal("", browser.CurrentPosition);
		Assert.True(browser.Equals(browser) && browser != server.CreateBrowser());
	}

	[Fact]
	public void FiltersTheLeaves()
	{
		OPCBrowser browser = Robot.Connect().CreateBrowser();
		// Passing true lists the whole tree flat, giving full item IDs for all six leaves under
		// the current position.
		browser.ShowLeafs(true);
		Assert.Equal(6, browser.Count);
		// The filter is matched against the full item ID, so only the four-letter Mode passes; the
		// five-letter Force does not.
		browser.Filter = "*.Gripper.????";
		browser.ShowLeafs(true);
		Assert.Equal("Robot.Gripper.Mode;", List(browser));
		browser.Filter = "";
		browser.DataType = 5;
		browser.ShowLeafs(true);
		Assert.Equal("Robot.Arm.Position;", List(browser));
		browser.DataType = 0;
		browser.AccessRights = 2;
		browser.MoveTo(new[] { "Robot", "Status" });
		browser.ShowLeafs();
		Assert.Equal("Program;", List(browser));
		// An empty path goes to the root, which holds branches only, so a non-flat leaf listing is
		// empty.
		browser.MoveTo(new string[0]);
		browser.ShowLeafs();
		Assert.Equal(0, browser.Count);
	}

	[Fact]
	public void RefusesUnknownBranches()
	{
		OPCBrowser browser = Robot.Connect().CreateBrowser();
		browser.MoveDown("Robot");
		Assert.Equal(0x80070057, Robot.Error(() => browser.MoveDown("Leg")));
		Assert.Equal(0x80070057, Robot.Error(() => browser.MoveTo(new[] { "Robot", "Arm", "Position" })));
		// A failed move leaves the position where it was.
		Assert.Equal("Robot", browser.CurrentPosition);
		browser.MoveUp();
		// The second MoveUp at the root stays at the root without failing.
		browser.MoveUp();
		Assert.Equal("", browser.CurrentPosition);
	}
}
