// Stand-in for the automation server's item collections and items: there is no COM here. Each
// item reads and writes one tag of the simulated server. Compiled only beside src/, by the tests
// and the example.
namespace DRASAREN.Interop.Stubs
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	internal class AutomationItems : COMOPCItems
	{
		private readonly AutomationGroup group;
		private readonly List<AutomationItem> items = new List<AutomationItem>();
		private int lastHandle;

		public AutomationItems(AutomationGroup group)
		{
			this.group = group;
		}

		public COMIOPCGroup Parent { get { return group; } }
		public short DefaultRequestedDataType { get; set; }
		public string DefaultAccessPath { get; set; } = "";
		public bool DefaultIsActive { get; set; } = true;
		public int Count { get { return items.Count; } }

		public IEnumerator GetEnumerator()
		{
			return items.ToArray().GetEnumerator();
		}

		/// <summary>
		/// A 1-based index.
		/// </summary>
		public COMOPCItem this[object ItemSpecifier]
		{
			get
			{
				int index = Convert.ToInt32(ItemSpecifier);
				if (index < 1 || index > items.Count)
				{
					throw Hresult.Error(Hresult.E_INVALIDARG);
				}
				return items[index - 1];
			}
		}

		public COMOPCItem GetOPCItem(int ServerHandle)
		{
			return Find(ServerHandle) ?? throw Hresult.Error(Hresult.E_INVALIDARG);
		}

		public COMOPCItem AddItem(string ItemID, int ClientHandle)
		{
			AutomationItem item;
			int error = Add(ItemID, ClientHandle, DefaultRequestedDataType, DefaultAccessPath, out item);
			if (error != 0)
			{
				throw Hresult.Error(error);
			}
			return item;
		}

		/// <summary>
		/// RequestedDataTypes and AccessPaths may be left out (Missing); the defaults stand in.
		/// </summary>
		public void AddItems(int NumItems, ref Array ItemIDs, ref Array ClientHandles, out Array ServerHandles, out Array Errors, object RequestedDataTypes, object AccessPaths)
		{
			ServerHandles = Util.CreateOneBasedArray(typeof(int), NumItems);
			Errors = Util.CreateOneBasedArray(typeof(int), NumItems);
			for (int i = 1; i <= NumItems; i++)
			{
				AutomationItem item;
				Errors.SetValue(Add((string)ItemIDs.GetValue(i), (int)ClientHandles.GetValue(i), (short)Slot(RequestedDataTypes, i, DefaultRequestedDataType), (string)Slot(AccessPaths, i, DefaultAccessPath), out item), i);
				ServerHandles.SetValue(item != null ? item.ServerHandle : 0, i);
			}
		}

		public void Remove(int NumItems, ref Array ServerHandles, out Array Errors)
		{
			Errors = ForEach(NumItems, ServerHandles, (item, i) =>
			{
				items.Remove(item);
				return 0;
			});
		}

		public void Validate(int NumItems, ref Array ItemIDs, out Array Errors, object RequestedDataTypes, object AccessPaths)
		{
			Errors = Util.CreateOneBasedArray(typeof(int), NumItems);
			for (int i = 1; i <= NumItems; i++)
			{
				Tag tag;
				Errors.SetValue(Check((string)ItemIDs.GetValue(i), (short)Slot(RequestedDataTypes, i, DefaultRequestedDataType), out tag), i);
			}
		}

		public void SetActive(int NumItems, ref Array ServerHandles, bool ActiveState, out Array Errors)
		{
			Errors = ForEach(NumItems, ServerHandles, (item, i) =>
			{
				item.IsActive = ActiveState;
				return 0;
			});
		}

		public void SetClientHandles(int NumItems, ref Array ServerHandles, ref Array ClientHandles, out Array Errors)
		{
			Array clientHandles = ClientHandles;
			Errors = ForEach(NumItems, ServerHandles, (item, i) =>
			{
				item.ClientHandle = (int)clientHandles.GetValue(i);
				return 0;
			});
		}

		public void SetDataTypes(int NumItems, ref Array ServerHandles, ref Array RequestedDataTypes, out Array Errors)
		{
			Array dataTypes = RequestedDataTypes;
			Errors = ForEach(NumItems, ServerHandles, (item, i) => item.SetDataType(Convert.ToInt16(dataTypes.GetValue(i))));
		}

		/// <summary>
		/// Calls the action on the item of each server handle; gives the one-based errors, with
		/// OPC_E_INVALIDHANDLE for an unknown handle.
		/// </summary>
		internal Array ForEach(int numItems, Array serverHandles, Func<AutomationItem, int, int> action)
		{
			Array errors = Util.CreateOneBasedArray(typeof(int), numItems);
			for (int i = 1; i <= numItems; i++)
			{
				AutomationItem item = Find((int)serverHandles.GetValue(i));
				errors.SetValue(item != null ? action(item, i) : Hresult.OPC_E_INVALIDHANDLE, i);
			}
			return errors;
		}

		/// <summary>
		/// Gives 0 when the ItemID names a tag and the requested type is one items can take.
		/// </summary>
		internal int Check(string itemID, short requestedDataType, out Tag tag)
		{
			tag = null;
			if (string.IsNullOrEmpty(itemID))
			{
				return Hresult.OPC_E_INVALIDITEMID;
			}
			tag = group.Groups.Server.Device.Find(itemID);
			if (tag == null)
			{
				return Hresult.OPC_E_UNKNOWNITEMID;
			}
			return requestedDataType != 0 && Tag.TypeOf(requestedDataType) == null ? Hresult.OPC_E_BADTYPE : 0;
		}

		private int Add(string itemID, int clientHandle, short requestedDataType, string accessPath, out AutomationItem item)
		{
			Tag tag;
			int error = Check(itemID, requestedDataType, out tag);
			item = null;
			if (error == 0)
			{
				item = new AutomationItem(group, tag, ++lastHandle, clientHandle, requestedDataType, accessPath, DefaultIsActive);
				items.Add(item);
			}
			return error;
		}

		private AutomationItem Find(int serverHandle)
		{
			return items.Find(item => item.ServerHandle == serverHandle);
		}

		/// <summary>
		/// Element i of an optional one-based array, or the default where the array is left out.
		/// </summary>
		private static object Slot(object array, int i, object otherwise)
		{
			Array a = array as Array;
			return a != null ? a.GetValue(i) : otherwise;
		}
	}

	internal class AutomationItem : COMOPCItem
	{
		internal readonly Tag Tag;
		private readonly AutomationGroup group;
		private short requestedDataType;

		public AutomationItem(AutomationGroup group, Tag tag, int serverHandle, int clientHandle, short requestedDataType, string accessPath, bool isActive)
		{
			this.group = group;
			Tag = tag;
			ServerHandle = serverHandle;
			ClientHandle = clientHandle;
			RequestedDataType = requestedDataType;
			AccessPath = accessPath;
			IsActive = isActive;
		}

		public COMIOPCGroup Parent { get { return group; } }
		public int ClientHandle { get; set; }
		public int ServerHandle { get; private set; }
		public string AccessPath { get; private set; }
		public int AccessRights { get { return Tag.AccessRights; } }
		public string ItemID { get { return Tag.ItemID; } }
		public bool IsActive { get; set; }
		public short CanonicalDataType { get { return Tag.CanonicalDataType; } }
		public short EUType { get { return (short)Tag.EUType; } }
		public object EUInfo { get { return Tag.EUInfo; } }

		public short RequestedDataType
		{
			get
			{
				return requestedDataType;
			}
			set
			{
				int error = SetDataType(value);
				if (error != 0)
				{
					throw Hresult.Error(error);
				}
			}
		}

		/// <summary>
		/// What the client last received for this item.
		/// </summary>
		public object Value { get; private set; }
		public int Quality { get; private set; }
		public DateTime TimeStamp { get; private set; }

		/// <summary>
		/// Value, quality and timestamp of the last DataChange that carried this item.
		/// </summary>
		internal object[] Sent;

		/// <summary>
		/// Reads the tag from the source (1 cache, 2 device), converted to the requested type, and
		/// keeps it as what the client last received. Gives 0 or the item's error.
		/// </summary>
		internal int Read(short source)
		{
			object value;
			int quality;
			DateTime timeStamp;
			int error = Sample(source, out value, out quality, out timeStamp);
			if (error == 0)
			{
				Value = value;
				Quality = quality;
				TimeStamp = timeStamp;
			}
			return error;
		}

		/// <summary>
		/// Whether a cache read now differs from what the last DataChange carried.
		/// </summary>
		internal bool Changed()
		{
			object value;
			int quality;
			DateTime timeStamp;
			return Sample((short)OPCDataSource.OPCCache, out value, out quality, out timeStamp) == 0 && (Sent == null || !Sent.SequenceEqual(new object[] { value, quality, timeStamp }));
		}

		private int Sample(short source, out object value, out int quality, out DateTime timeStamp)
		{
			quality = source == (short)OPCDataSource.OPCCache && !(IsActive && group.IsActive) ? Tag.OutOfService : Tag.Good;
			timeStamp = Tag.TimeStamp;
			return Tag.Convert(Tag.Value, requestedDataType != 0 ? requestedDataType : CanonicalDataType, out value);
		}

		internal int SetDataType(short dataType)
		{
			if (dataType != 0 && Tag.TypeOf(dataType) == null)
			{
				return Hresult.OPC_E_BADTYPE;
			}
			requestedDataType = dataType;
			return 0;
		}

		/// <summary>
		/// Fills what is not left out (Missing); the timestamp as a DateTime, as COM interop hands over a VT_DATE.
		/// </summary>
		public void Read(short Source, ref object Value, ref object Quality, ref object TimeStamp)
		{
			int error = Read(Source);
			if (error != 0)
			{
				throw Hresult.Error(error);
			}
			if (!(Value is Missing))
			{
				Value = this.Value;
			}
			if (!(Quality is Missing))
			{
				Quality = this.Quality;
			}
			if (!(TimeStamp is Missing))
			{
				TimeStamp = this.TimeStamp;
			}
		}

		public void Write(object Value)
		{
			int error = Tag.Write(Value);
			if (error != 0)
			{
				throw Hresult.Error(error);
			}
		}
	}
}
