// Stand-in for the automation server's groups collection and its groups: there is no COM here.
// Groups read and write the simulated server's tags through their items. Compiled only beside
// src/, by the tests and the example.
namespace DRASAREN.Interop.Stubs
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Runtime.InteropServices;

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
		private string name;

		public AutomationGroup(AutomationGroups groups, int serverHandle, string name, bool isPublic)
		{
			Groups = groups;
			ServerHandle = serverHandle;
			this.name = name;
			IsPublic = isPublic;
			IsActive = groups.DefaultGroupIsActive;
			UpdateRate = groups.DefaultGroupUpdateRate;
			DeadBand = groups.DefaultGroupDeadband;
			LocaleID = groups.DefaultGroupLocaleID;
			TimeBias = groups.DefaultGroupTimeBias;
			items = new AutomationItems(this);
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
		public int UpdateRate { get; set; }
		public COMOPCItems OPCItems { get { return items; } }

		/// <summary>
		/// Qualities and TimeStamps are filled unless they are left out (Missing).
		/// </summary>
		public void SyncRead(short Source, int NumItems, ref Array ServerHandles, out Array Values, out Array Errors, ref object Qualities, ref object TimeStamps)
		{
			Array values = Util.CreateOneBasedArray(typeof(object), NumItems);
			Array qualities = Util.CreateOneBasedArray(typeof(int), NumItems);
			Array timeStamps = Util.CreateOneBasedArray(typeof(DateTime), NumItems);
			Errors = items.ForEach(NumItems, ServerHandles, (item, i) =>
			{
				int error = item.Read(Source);
				if (error == 0)
				{
					values.SetValue(item.Value, i);
					qualities.SetValue(item.Quality, i);
					timeStamps.SetValue(item.TimeStamp, i);
				}
				return error;
			});
			Values = values;
			if (!(Qualities is Missing))
			{
				Qualities = qualities;
			}
			if (!(TimeStamps is Missing))
			{
				TimeStamps = timeStamps;
			}
		}

		public void SyncWrite(int NumItems, ref Array ServerHandles, ref Array Values, out Array Errors)
		{
			Array values = Values;
			Errors = items.ForEach(NumItems, ServerHandles, (item, i) => item.Tag.Write(values.GetValue(i)));
		}

		public void ASyncRead(int NumItems, ref Array ServerHandles, out Array Errors, int TransactionID, out int CancelID)
		{
			throw new NotImplementedException();
		}

		public void ASyncWrite(int NumItems, ref Array ServerHandles, ref Array Values, out Array Errors, int TransactionID, out int CancelID)
		{
			throw new NotImplementedException();
		}

		public void ASyncRefresh(short Source, int TransactionID, out int CancelID)
		{
			throw new NotImplementedException();
		}

		public void ASyncCancel(int CancelID)
		{
			throw new NotImplementedException();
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
