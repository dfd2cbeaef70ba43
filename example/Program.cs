/*
 * Runs a console walk-through against a simulated server. It creates the control, lists the
 * servers, connects, lists every leaf flat, adds all leaves to one group, subscribes, writes two
 * items, reads everything back from the device and then waits for another DataChange. The order
 * matters: the control must exist before Connect, items need their group, and the handler is
 * attached before IsSubscribed is set so the first callback is not lost. The handler and Main
 * share the change array and the received event.
 */
namespace DRASAREN.Interop.Example
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	/// <summary>
	/// A program's part: create the control, connect, browse, add, write, read, subscribe.
	/// </summary>
	public class Program
	{
		/// <summary>
		/// The COM objects used here are called from a single-threaded apartment, which this
		/// attribute gives the main thread.
		/// </summary>
		[STAThread]
		public static int Main()
		{
			OPCServer server = new OPCServer();
			server.CreateControl();
			Console.WriteLine("Servers: " + string.Join(", ", server.GetOPCServers()));
			server.Connect("Robot.Simulation.1");
			Console.WriteLine("Connected to " + server.ServerName + " (" + server.ServerState + "), " + server.VendorInfo);

			OPCBrowser browser = server.CreateBrowser();
			browser.ShowLeafs(true);
			List<string> itemIDs = new List<string>();
			foreach (string itemID in browser)
			{
				Console.WriteLine("Leaf: " + itemID);
				itemIDs.Add(itemID);
			}

			OPCGroup group = server.OPCGroups.Add("Robot");
			group.UpdateRate = 100;
			// Each client handle equals the item's index in itemIDs, so the third leaf gets 2, and
			// the DataChange handler can turn ClientHandles straight back into names.
			int[] clientHandles = new int[itemIDs.Count];
			for (int i = 0; i < clientHandles.Length; i++)
			{
				clientHandles[i] = i;
			}
			int[] serverHandles, errors;
			group.OPCItems.AddItems(itemIDs.Count, itemIDs.ToArray(), clientHandles, out serverHandles, out errors);

			// Carries notifications from the DataChange handler to Main; it resets automatically,
			// so each WaitOne consumes exactly one Set.
			AutoResetEvent received = new AutoResetEvent(false);
			string[] change = null;
			group.DataChange += (TransactionID, NumItems, ClientHandles, ItemValues, Qualities, TimeStamps) =>
			{
				string[] lines = new string[NumItems];
				for (int i = 0; i < NumItems; i++)
				{
					lines[i] = itemIDs[ClientHandles[i]] + " = " + ItemValues[i] + " (quality " + Qualities[i] + ")";
				}
				change = lines;
				received.Set();
			};
			group.IsSubscribed = true;
			if (!received.WaitOne(5000))
			{
				Console.WriteLine("No first DataChange arrived.");
				return 1;
			}
			Console.WriteLine("Subscribed: the first DataChange carried " + change.Length + " items");

			// Server handles are picked by each ID's position in itemIDs, because AddItems
			// returned them in the order the IDs were passed.
			group.SyncWrite(2, new int[] { serverHandles[itemIDs.IndexOf("Robot.Arm.Position")], serverHandles[itemIDs.IndexOf("Robot.Status.Program")] }, new object[] { 90.5, "weld" }, out errors);
			Console.WriteLine("Wrote Robot.Arm.Position = 90.5 and Robot.Status.Program = weld: errors " + string.Join(", ", errors));

			object[] values;
			int[] qualities;
			DateTime[] timeStamps;
			group.SyncRead(OPCDataSource.OPCDevice, serverHandles.Length, serverHandles, out values, out errors, out qualities, out timeStamps);
			for (int i = 0; i < values.Length; i++)
			{
				Console.WriteLine("Read: " + itemIDs[i] + " = " + values[i] + " (quality " + qualities[i] + ", " + timeStamps[i].ToString("yyyy-MM-dd HH:mm:ss.fff") + ")");
			}

			// Needs a fresh Set, because the first WaitOne already consumed the earlier one;
			// change then holds the lines of the latest callback.
			bool changed = received.WaitOne(5000);
			foreach (string line in changed ? change : new string[] { "none arrived" })
			{
				Console.WriteLine("DataChange of the write: " + line);
			}
			// Keeps group reachable up to here, so it is not collected while its DataChange
			// handler is still awaited.
			GC.KeepAlive(group);
			server.Disconnect();
			Console.WriteLine("Disconnected (" + server.ServerState + ")");
			return changed ? 0 : 1;
		}
	}
}
