// Stand-in for a data-access server and the robot controller behind it: no such server exists
// here. Each connection creates one, with its own tag values; it also holds a public group and
// an account for Logon. Compiled only beside src/, by the tests and the example.
namespace DRASAREN.Interop.Stubs
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Runtime.InteropServices;

	[ProgId("Robot.Simulation.1"), Guid("ccbd00ff-5dc1-436a-ab85-cf03f97bdcf7")]
	internal class RobotSimulation
	{
		public readonly DateTime StartTime = DateTime.Now;
		public readonly short MajorVersion = 1;
		public readonly short MinorVersion = 0;
		public readonly short BuildNumber = 1;
		public readonly string VendorInfo = "Robot controller simulation (stand-in)";
		public readonly Dictionary<string, string[]> PublicGroups = new Dictionary<string, string[]>
		{
			{ "RobotArm", new string[] { "Robot.Arm.Position", "Robot.Arm.Enabled" } },
		};
		public readonly List<Tag> Tags = new List<Tag>();

		public RobotSimulation()
		{
			Tags.Add(new Tag("Robot.Arm.Position", 5, 3, 0.0, StartTime, 1, new object[] { 0.0, 360.0 }, new string[] { "Bus1", "Bus2" }));
			Tags.Add(new Tag("Robot.Arm.Enabled", 11, 3, false, StartTime, 0, null, null));
			Tags.Add(new Tag("Robot.Gripper.Force", 4, 1, 12.5f, StartTime, 1, new object[] { 0.0, 100.0 }, null));
			Tags.Add(new Tag("Robot.Gripper.Mode", 2, 3, (short)0, StartTime, 2, new object[] { "Open", "Closed" }, null));
			Tags.Add(new Tag("Robot.Status.Cycles", 3, 1, 0, StartTime, 0, null, null));
			Tags.Add(new Tag("Robot.Status.Program", 8, 3, "idle", StartTime, 0, null, null));
		}

		/// <summary>
		/// The tag of that ItemID, or null.
		/// </summary>
		public Tag Find(string itemID)
		{
			return Tags.Find(t => t.ItemID == itemID);
		}

		/// <summary>
		/// The tag of that ItemID; an unknown one throws OPC_E_UNKNOWNITEMID.
		/// </summary>
		public Tag Get(string itemID)
		{
			Tag tag = Find(itemID);
			if (tag == null)
			{
				throw Hresult.Error(Hresult.OPC_E_UNKNOWNITEMID);
			}
			return tag;
		}

		public bool Logon(string userName, string password)
		{
			return userName == "operator" && password == "robot";
		}
	}

	internal class Tag
	{
		public const int Good = 192;
		public const int OutOfService = 28;
		public readonly string ItemID;
		public readonly short CanonicalDataType;
		/// <summary>
		/// 1 read, 2 write, 3 both.
		/// </summary>
		public readonly int AccessRights;
		/// <summary>
		/// 0 none, 1 analog (EUInfo: low, high), 2 enumerated (EUInfo: the names).
		/// </summary>
		public readonly int EUType;
		public readonly Array EUInfo;
		public readonly Array AccessPaths;
		public object Value;
		public DateTime TimeStamp;

		public Tag(string itemID, short canonicalDataType, int accessRights, object value, DateTime timeStamp, int euType, object[] euInfo, string[] accessPaths)
		{
			ItemID = itemID;
			CanonicalDataType = canonicalDataType;
			AccessRights = accessRights;
			Value = value;
			TimeStamp = timeStamp;
			EUType = euType;
			EUInfo = Util.CreateOneBasedArray(euInfo, typeof(object));
			AccessPaths = Util.CreateOneBasedArray(accessPaths, typeof(string));
		}

		/// <summary>
		/// Writes the value, converted to the canonical type; gives 0 or the item's error code.
		/// </summary>
		public int Write(object value)
		{
			if ((AccessRights & 2) == 0)
			{
				return Hresult.OPC_E_BADRIGHTS;
			}
			object converted;
			int error = Convert(value, CanonicalDataType, out converted);
			if (error == 0)
			{
				Value = converted;
				TimeStamp = DateTime.Now;
			}
			return error;
		}

		/// <summary>
		/// The .NET type of a VT code that items may request (0, the canonical type, gives null).
		/// </summary>
		public static Type TypeOf(short dataType)
		{
			switch (dataType)
			{
				case 2: return typeof(short);
				case 3: return typeof(int);
				case 4: return typeof(float);
				case 5: return typeof(double);
				case 8: return typeof(string);
				case 11: return typeof(bool);
			}
			return null;
		}

		public static int Convert(object value, short dataType, out object converted)
		{
			try
			{
				converted = System.Convert.ChangeType(value, TypeOf(dataType), CultureInfo.InvariantCulture);
				return 0;
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				converted = null;
				return Hresult.OPC_E_BADTYPE;
			}
		}
	}
}
