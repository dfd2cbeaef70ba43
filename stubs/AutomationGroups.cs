// Stand-in for the automation server's groups collection and its groups: there is no COM here.
// Groups read and write the simulated server's tags through their items; each group works its
// queue of asynchronous requests and sends its changes on its update tick (a timer at UpdateRate
// ms). Compiled only beside src/, by the tests and the example.
namespace DRASAREN.Interop.Stubs
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Threading;

	internal class AutomationGroups : COMIOPCGroups, UCOMIConnectionPointContainer
	{
		internal readonly AutomationServer Server;
		internal readonly ConnectionPoint Events = new ConnectionPoint(typeof(DIOPCGroupsEvent));
		private readonly List<AutomationGroup> groups = new List<AutomationGroup>();
		private int lastHandle;

		public AutomationGroups(AutomationServer server)
		{
			Server = server;
		}

		public COMIOPCAutoServer Parent { get { return Server; } }
		public bool DefaultGroupIsActive { get; set; } = true;
		public int DefaultGroupUpdateRate { get; set; } = 1000;
		public float DefaultGroupDeadband { get; set; }
		public int DefaultGroupLocaleID { get; set; } = 1033;
		public int DefaultGroupTimeBias { get; set; }
		public int Count { get { return groups.Count; } }

		public IEnumerator GetEnumerator()
		{
			return groups.ToArray().GetEnumerator();
		}

		/// <summary>
		/// A 1-based index or a name.
		/// </summary>
		public COMIOPCGroup this[object ItemSpecifier]
		{
			get
			{
				return Find(ItemSpecifier, g => groups.IndexOf(g) + 1);
			}
		}

		public COMIOPCGroup Add(object Name)
		{
			_ = Server.Device;
			string name = Name as string;
			for (int n = lastHandle + 1; string.IsNullOrEmpty(name); n++)
			{
				name = groups.Exists(g => g.Name == "Group" + n) ? null : "Group" + n;
			}
			CheckName(name, null);
			AutomationGroup group = new AutomationGroup(this, ++lastHandle, name, false);
			groups.Add(group);
			return group;
		}

		/// <summary>
		/// A server handle or a name.
		/// </summary>
		public COMIOPCGroup GetOPCGroup(object ItemSpecifier)
		{
			return Find(ItemSpecifier, g => g.ServerHandle);
		}

		public void RemoveAll()
		{
			foreach (AutomationGroup group in groups.ToArray())
			{
				Remove(group);
			}
		}

		public void Remove(object ItemSpecifier)
		{
			Remove(Find(ItemSpecifier, g => g.ServerHandle));
		}

		/// <summary>
		/// Adds the server's public group of that name, with its items.
		/// </summary>
		public COMIOPCGroup ConnectPublicGroup(string Name)
		{
			string[] itemIDs;
			if (!Server.Device.PublicGroups.TryGetValue(Name, out itemIDs))
			{
				throw Hresult.Error(Hresult.E_INVALIDARG);
			}
			CheckName(Name, null);
			AutomationGroup group = new AutomationGroup(this, ++lastHandle, Name, true);
			foreach (string itemID in itemIDs)
			{
				group.OPCItems.AddItem(itemID, 0);
			}
			groups.Add(group);
			return group;
		}

		public void RemovePublicGroup(object ItemSpecifier)
		{
			AutomationGroup group = Find(ItemSpecifier, g => g.ServerHandle);
			if (!group.IsPublic)
			{
				throw Hresult.Error(Hresult.E_INVALIDARG);
			}
			Remove(group);
		}

		/// <summary>
		/// Throws OPC_E_DUPLICATENAME when another group than this one has the name.
		/// </summary>
		internal void CheckName(string name, AutomationGroup self)
		{
			if (groups.Exists(g => g.Name == name && g != self))
			{
				throw Hresult.Error(Hresult.OPC_E_DUPLICATENAME);
			}
		}

		private AutomationGroup Find(object specifier, Func<AutomationGroup, int> key)
		{
			string name = specifier as string;
			AutomationGroup group = groups.Find(g => name != null ? g.Name == name : key(g) == Convert.ToInt32(specifier));
			if (group == null)
			{
				throw Hresult.Error(Hresult.E_INVALIDARG);
			}
			return group;
		}

		private void Remove(AutomationGroup group)
		{
			groups.Remove(group);
			group.Stop();
		}

		public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
		{
			ppCP = Events.Find(riid);
		}

		public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
		{
			throw new NotImplementedException();
		}
	}

	internal class AutomationGroup : COMIOPCGroup, UCOMIConnectionPointContainer
	{
		internal readonly AutomationGroups Groups;
		internal readonly ConnectionPoint Events = new ConnectionPoint(typeof(DIOPCGroupEvent));
		private readonly AutomationItems items;
		private readonly Timer timer;
		private readonly object tick = new object();
		/// <summary>
		/// The queued asynchronous requests, by CancelID (0 once cancelled), in order.
		/// </summary>
		private readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
		private int lastCancelID;
		private int updateRate;
		private string name;

		public AutomationGroup(AutomationGroups groups, int serverHandle, string name, bool isPublic)
		{
			Groups = groups;
			ServerHandle = serverHandle;
			this.name = name;
			IsPublic = isPublic;
			IsActive = groups.DefaultGroupIsActive;
			DeadBand = groups.DefaultGroupDeadband;
			LocaleID = groups.DefaultGroupLocaleID;
			TimeBias = groups.DefaultGroupTimeBias;
			items = new AutomationItems(this);
			timer = new Timer(Tick);
			UpdateRate = groups.DefaultGroupUpdateRate;
		}

		public COMIOPCAutoServer Parent { get { return Groups.Server; } }

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				Groups.CheckName(value, this);
				name = value;
			}
		}

		public bool IsPublic { get; private set; }
		public bool IsActive { get; set; }
		public bool IsSubscribed { get; set; }
		public int ClientHandle { get; set; }
		public int ServerHandle { get; private set; }
		public int LocaleID { get; set; }
		public int TimeBias { get; set; }
		public float DeadBand { get; set; }

		public int UpdateRate
		{
			get
			{
				return updateRate;
			}
			set
			{
				updateRate = value;
				timer.Change(value, value);
			}
		}

		public COMOPCItems OPCItems { get { return items; } }

		/// <summary>
		/// Qualities and TimeStamps are filled unless they are left out (Missing).
		/// </summary>
		public void SyncRead(short Source, int NumItems, ref Array ServerHandles, out Array Values, out Array Errors, ref object Qualities, ref object TimeStamps)
		{
			AutomationItem[] slots = new AutomationItem[NumItems];
			items.ForEach(NumItems, ServerHandles, (item, i) => Slot(slots, item, i));
			Array[] read = Read(Source, slots);
			Values = read[1];
			Errors = read[4];
			if (!(Qualities is Missing))
			{
				Qualities = read[2];
			}
			if (!(TimeStamps is Missing))
			{
				TimeStamps = read[3];
			}
		}

		public void SyncWrite(int NumItems, ref Array ServerHandles, ref Array Values, out Array Errors)
		{
			Array values = Values;
			Errors = items.ForEach(NumItems, ServerHandles, (item, i) => item.Tag.Write(values.GetValue(i)));
		}

		/// <summary>
		/// Reads from the device on the next tick, into ASyncReadComplete.
		/// </summary>
		public void ASyncRead(int NumItems, ref Array ServerHandles, out Array Errors, int TransactionID, out int CancelID)
		{
			AutomationItem[] slots = new AutomationItem[NumItems];
			Errors = items.ForEach(NumItems, ServerHandles, (item, i) => Slot(slots, item, i));
			AutomationItem[] valid = slots.Where(item => item != null).ToArray();
			CancelID = Queue(() =>
			{
				Array[] read = Read((short)OPCDataSource.OPCDevice, valid);
				Events.Raise<DIOPCGroupEvent>(sink => sink.ASyncReadComplete(TransactionID, valid.Length, ref read[0], ref read[1], ref read[2], ref read[3], ref read[4]));
			});
		}

		/// <summary>
		/// Writes on the next tick; the outcome goes out in ASyncWriteComplete.
		/// </summary>
		public void ASyncWrite(int NumItems, ref Array ServerHandles, ref Array Values, out Array Errors, int TransactionID, out int CancelID)
		{
			Array values = Values;
			List<KeyValuePair<AutomationItem, object>> writes = new List<KeyValuePair<AutomationItem, object>>();
			Errors = items.ForEach(NumItems, ServerHandles, (item, i) =>
			{
				writes.Add(new KeyValuePair<AutomationItem, object>(item, values.GetValue(i)));
				return 0;
			});
			CancelID = Queue(() =>
			{
				Array clientHandles = Util.CreateOneBasedArray(writes.Select(write => write.Key.ClientHandle).ToArray(), typeof(int));
				Array errors = Util.CreateOneBasedArray(writes.Select(write => write.Key.Tag.Write(write.Value)).ToArray(), typeof(int));
				Events.Raise<DIOPCGroupEvent>(sink => sink.ASyncWriteComplete(TransactionID, writes.Count, ref clientHandles, ref errors));
			});
		}

		/// <summary>
		/// Sends every active item in a DataChange with the TransactionID on the next tick.
		/// </summary>
		public void ASyncRefresh(short Source, int TransactionID, out int CancelID)
		{
			if (!IsActive)
			{
				throw Hresult.Error(Hresult.E_FAIL);
			}
			CancelID = Queue(() => SendDataChange(TransactionID, Source, items.Cast<AutomationItem>().Where(item => item.IsActive).ToArray()));
		}

		/// <summary>
		/// A queued request is dropped, and ASyncCancelComplete goes out on the next tick instead.
		/// </summary>
		public void ASyncCancel(int CancelID)
		{
			lock (queue)
			{
				int index = queue.FindIndex(request => request.Key == CancelID);
				if (index < 0)
				{
					throw Hresult.Error(Hresult.E_FAIL);
				}
				queue[index] = new KeyValuePair<int, Action>(0, () => Events.Raise<DIOPCGroupEvent>(sink => sink.ASyncCancelComplete(CancelID)));
			}
		}

		internal void Stop()
		{
			timer.Dispose();
		}

		/// <summary>
		/// The update tick: works the queued requests, then, in an active and subscribed group,
		/// sends the active items that changed since the client last received them in a DataChange.
		/// </summary>
		private void Tick(object state)
		{
			lock (tick)
			{
				KeyValuePair<int, Action>[] due;
				lock (queue)
				{
					due = queue.ToArray();
					queue.Clear();
				}
				foreach (KeyValuePair<int, Action> request in due)
				{
					request.Value();
				}
				if (IsActive && IsSubscribed)
				{
					AutomationItem[] changed = items.Cast<AutomationItem>().Where(item => item.IsActive && item.Changed()).ToArray();
					if (changed.Length > 0)
					{
						SendDataChange(0, (short)OPCDataSource.OPCCache, changed);
					}
				}
			}
		}

		private int Queue(Action request)
		{
			lock (queue)
			{
				queue.Add(new KeyValuePair<int, Action>(++lastCancelID, request));
				return lastCancelID;
			}
		}

		/// <summary>
		/// Raises DataChange, and the collection's GlobalDataChange, with the items read from the
		/// source.
		/// </summary>
		private void SendDataChange(int transactionID, short source, AutomationItem[] changed)
		{
			Array[] read = Read(source, changed);
			foreach (AutomationItem item in changed)
			{
				item.Sent = new object[] { item.Value, item.Quality, item.TimeStamp };
			}
			Groups.Server.LastUpdateTime = DateTime.Now;
			Events.Raise<DIOPCGroupEvent>(sink => sink.DataChange(transactionID, changed.Length, ref read[0], ref read[1], ref read[2], ref read[3]));
			Groups.Events.Raise<DIOPCGroupsEvent>(sink => sink.GlobalDataChange(transactionID, ClientHandle, changed.Length, ref read[0], ref read[1], ref read[2], ref read[3]));
		}

		/// <summary>
		/// Reads the items from the source into one-based arrays: client handles, values,
		/// qualities, timestamps and errors. A null slot is an unknown handle.
		/// </summary>
		private static Array[] Read(short source, AutomationItem[] slots)
		{
			Array[] read = { Util.CreateOneBasedArray(typeof(int), slots.Length), Util.CreateOneBasedArray(typeof(object), slots.Length), Util.CreateOneBasedArray(typeof(int), slots.Length), Util.CreateOneBasedArray(typeof(DateTime), slots.Length), Util.CreateOneBasedArray(typeof(int), slots.Length) };
			for (int i = 1; i <= slots.Length; i++)
			{
				AutomationItem item = slots[i - 1];
				int error = item != null ? item.Read(source) : Hresult.OPC_E_INVALIDHANDLE;
				if (error == 0)
				{
					read[0].SetValue(item.ClientHandle, i);
					read[1].SetValue(item.Value, i);
					read[2].SetValue(item.Quality, i);
					read[3].SetValue(item.TimeStamp, i);
				}
				read[4].SetValue(error, i);
			}
			return read;
		}

		private static int Slot(AutomationItem[] slots, AutomationItem item, int i)
		{
			slots[i - 1] = item;
			return 0;
		}

		public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
		{
			ppCP = Events.Find(riid);
		}

		public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
		{
			throw new NotImplementedException();
		}
	}
}
