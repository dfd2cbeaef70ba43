// Stand-in for the automation object that Windows creates under OPCServer's CLSID: there is no
// COM here. It connects to a simulated data-access server (RobotSimulation), found by ProgID or
// CLSID among the loaded classes as COM finds classes, and serves the server's own members, its
// groups and its browser. Compiled only beside src/, by the tests and the example.
namespace DRASAREN.Interop.Stubs
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.InteropServices;

	[Guid("3EB564E4-5070-4adf-8D3B-8765463D97C2")]
	internal class AutomationServer : COMIOPCAutoServer, COMISDACAutoServerEx, COMISDACSecurityPrivate, UCOMIConnectionPointContainer
	{
		private static readonly int[] propertyIDs = { 1, 2, 3, 4, 5, 7, 8 };
		private static readonly string[] propertyDescriptions = { "Item Canonical DataType", "Item Value", "Item Quality", "Item Timestamp", "Item Access Rights", "Item EU Type", "Item EU Info" };
		private static readonly short[] propertyDataTypes = { 2, 12, 2, 7, 3, 3, 12 };
		private readonly ConnectionPoint events = new ConnectionPoint(typeof(DIOPCServerEvent));
		private readonly AutomationGroups groups;
		private RobotSimulation device;
		private string node = "";
		private int localeID = 1033;

		public AutomationServer()
		{
			groups = new AutomationGroups(this);
		}

		/// <summary>
		/// The connected server; calls that need one throw E_FAIL without it.
		/// </summary>
		internal RobotSimulation Device
		{
			get
			{
				if (device == null)
				{
					throw Hresult.Error(Hresult.E_FAIL);
				}
				return device;
			}
		}

		/// <summary>
		/// Stand-in only: the server goes down, tells its clients why, and disconnects.
		/// </summary>
		public void ShutDown(string reason)
		{
			events.Raise<DIOPCServerEvent>(sink => sink.ServerShutDown(reason));
			Disconnect();
		}

		public DateTime StartTime { get { return Device.StartTime; } }
		public DateTime CurrentTime { get { return DateTime.Now; } }
		public DateTime LastUpdateTime { get; internal set; }
		public short MajorVersion { get { return Device.MajorVersion; } }
		public short MinorVersion { get { return Device.MinorVersion; } }
		public short BuildNumber { get { return Device.BuildNumber; } }
		public string VendorInfo { get { return Device.VendorInfo; } }
		/// <summary>
		/// ServerState here is only running or disconnected, depending on whether a server is
		/// connected, whereas the real automation object reports the state the connected server
		/// itself gives, which can also be failed, suspended and others.
		/// </summary>
		public int ServerState { get { return (int)(device != null ? OPCServerState.OPCRunning : OPCServerState.OPCDisconnected); } }
		public string ServerName { get { return device != null ? ComRegistry.ProgID(device.GetType()) : ""; } }
		public string ServerNode { get { return node; } }
		public string ClientName { get; set; } = "";
		public int Bandwidth { get { return -1; } }
		public bool EnableCOMTracing { get; set; }
		public bool Available { get { return true; } }

		public int LocaleID
		{
			get
			{
				return localeID;
			}
			set
			{
				if (value != 1033 && value != 1031)
				{
					throw Hresult.Error(Hresult.E_INVALIDARG);
				}
				localeID = value;
			}
		}

		public COMIOPCGroups OPCGroups
		{
			get
			{
				return groups;
			}
		}

		public object PublicGroupNames
		{
			get
			{
				return Util.CreateOneBasedArray(Device.PublicGroups.Keys.ToArray(), typeof(string));
			}
		}

		public object GetOPCServers(object Node)
		{
			CheckNode(Node);
			return Util.CreateOneBasedArray(ServerClasses().Select(ComRegistry.ProgID).ToArray(), typeof(string));
		}

		public void Connect(string ProgID, object Node)
		{
			ConnectTo(ServerClasses().FirstOrDefault(t => ComRegistry.ProgID(t) == ProgID), Node, unchecked((int)0x800401F3));
		}

		public void ConnectViaCLSID(string CLSID, object node)
		{
			Guid g;
			Guid.TryParse(CLSID, out g);
			ConnectTo(ServerClasses().FirstOrDefault(t => t.GUID == g), node, unchecked((int)0x80040154));
		}

		public void Disconnect()
		{
			groups.RemoveAll();
			device = null;
			node = "";
		}

		public COMOPCBrowser CreateBrowser()
		{
			return new AutomationBrowser(Device);
		}

		public string GetErrorString(int ErrorCode)
		{
			if (!Hresult.Texts.ContainsKey(ErrorCode))
			{
				throw Hresult.Error(Hresult.E_INVALIDARG);
			}
			return Hresult.Texts[ErrorCode];
		}

		public object QueryAvailableLocaleIDs()
		{
			return Util.CreateOneBasedArray(new int[] { 1033, 1031 }, typeof(int));
		}

		public void QueryAvailableProperties(string ItemID, out int Count, out Array PropertyIDs, out Array Descriptions, out Array DataTypes)
		{
			Count = Device.Get(ItemID).EUType == 0 ? 5 : 7;
			PropertyIDs = Util.CreateOneBasedArray(propertyIDs.Take(Count).ToArray(), typeof(int));
			Descriptions = Util.CreateOneBasedArray(propertyDescriptions.Take(Count).ToArray(), typeof(string));
			DataTypes = Util.CreateOneBasedArray(propertyDataTypes.Take(Count).ToArray(), typeof(short));
		}

		public void GetItemProperties(string ItemID, int Count, ref Array PropertyIDs, out Array PropertyValues, out Array Errors)
		{
			Tag tag = Device.Get(ItemID);
			PropertyValues = Util.CreateOneBasedArray(typeof(object), Count);
			Errors = Util.CreateOneBasedArray(typeof(int), Count);
			for (int i = 1; i <= Count; i++)
			{
				object value = null;
				switch ((int)PropertyIDs.GetValue(i))
				{
					case 1: value = tag.CanonicalDataType; break;
					case 2: value = tag.Value; break;
					case 3: value = (short)Tag.Good; break;
					case 4: value = tag.TimeStamp; break;
					case 5: value = tag.AccessRights; break;
					case 7: value = tag.EUType != 0 ? (object)tag.EUType : null; break;
					case 8: value = tag.EUType != 0 ? tag.EUInfo : null; break;
				}
				PropertyValues.SetValue(value, i);
				Errors.SetValue(value != null ? 0 : Hresult.OPC_E_INVALID_PID, i);
			}
		}

		public void LookupItemIDs(string ItemID, int Count, ref Array PropertyIDs, out Array NewItemIDs, out Array Errors)
		{
			Device.Get(ItemID);
			NewItemIDs = Util.CreateOneBasedArray(typeof(string), Count);
			Errors = Util.CreateOneBasedArray(typeof(int), Count);
			for (int i = 1; i <= Count; i++)
			{
				bool value = (int)PropertyIDs.GetValue(i) == 2;
				NewItemIDs.SetValue(value ? ItemID : null, i);
				Errors.SetValue(value ? 0 : Hresult.OPC_E_INVALID_PID, i);
			}
		}

		public void Logon(string UserName, string Password, out bool Result)
		{
			Result = Device.Logon(UserName, Password);
		}

		/// <summary>
		/// A logon gates nothing on the simulated server, so there is nothing to end.
		/// </summary>
		public void Logoff()
		{
		}

		public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
		{
			ppCP = events.Find(riid);
		}

		public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
		{
			// EnumConnectionPoints throws NotImplementedException in this stub, unlike the COM
			// IConnectionPointContainer contract, which hands back an enumerator over the
			// container's connection points; only FindConnectionPoint works here.
			throw new NotImplementedException();
		}

		/// <summary>
		/// The simulated data-access servers: the classes with a ProgID, as COM lists them.
		/// </summary>
		private static IEnumerable<Type> ServerClasses()
		{
			return ComRegistry.Classes().Where(t => typeof(RobotSimulation).IsAssignableFrom(t) && ComRegistry.ProgID(t) != null);
		}

		private void ConnectTo(Type server, object node, int notFound)
		{
			CheckNode(node);
			if (server == null)
			{
				throw Hresult.Error(notFound);
			}
			Disconnect();
			device = (RobotSimulation)Activator.CreateInstance(server, true);
			this.node = node as string ?? "";
		}

		/// <summary>
		/// Only this machine is reachable: null, missing, "", "localhost" or its name.
		/// </summary>
		private static void CheckNode(object node)
		{
			string name = node as string;
			if (node != null && !(node is Missing) && name != "" && !string.Equals(name, "localhost", StringComparison.OrdinalIgnoreCase) && !string.Equals(name, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
			{
				throw Hresult.Error(unchecked((int)0x800706BA));
			}
		}
	}

	/// <summary>
	/// The result codes of the automation interface, and their texts.
	/// </summary>
	internal static class Hresult
	{
		public const int OPC_E_INVALIDHANDLE = unchecked((int)0xC0040001);
		public const int OPC_E_BADTYPE = unchecked((int)0xC0040004);
		public const int OPC_E_BADRIGHTS = unchecked((int)0xC0040006);
		public const int OPC_E_UNKNOWNITEMID = unchecked((int)0xC0040007);
		public const int OPC_E_INVALIDITEMID = unchecked((int)0xC0040008);
		public const int OPC_E_DUPLICATENAME = unchecked((int)0xC004000C);
		public const int OPC_E_INVALID_PID = unchecked((int)0xC0040203);
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_INVALIDARG = unchecked((int)0x80070057);

		public static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
		{
			{ OPC_E_INVALIDHANDLE, "The handle is not valid." },
			{ OPC_E_BADTYPE, "The value cannot be converted to or from the item's data type." },
			{ OPC_E_BADRIGHTS, "The item's access rights do not allow this operation." },
			{ OPC_E_UNKNOWNITEMID, "The item ID is not in the server's address space." },
			{ OPC_E_INVALIDITEMID, "The item ID is not well formed." },
			{ OPC_E_DUPLICATENAME, "The name is already in use." },
			{ OPC_E_INVALID_PID, "The property ID is not valid for the item." },
			{ E_FAIL, "The operation failed." },
			{ E_INVALIDARG, "An argument is not valid." },
		};

		public static COMException Error(int code)
		{
			string text;
			Texts.TryGetValue(code, out text);
			return new COMException(text ?? "The server reported an error.", code);
		}
	}
}
