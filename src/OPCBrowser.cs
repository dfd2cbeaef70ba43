/*
 * Wraps a COM browser object so .NET callers can move through an OPC server's address space and
 * read branch and leaf names. Most members forward directly to the wrapped object. MoveTo and
 * GetAccessPaths are the exceptions: they pass arrays through Util.CreateOneBasedArray on the way
 * in and Util.CreateZeroBasedArray on the way out. Equality and hashing follow the wrapped COM
 * object, so two wrappers around the same object compare equal.
 */
namespace DRASAREN.Interop
{
	using System;

	public class OPCBrowser
	{
		private COMOPCBrowser browser;

		internal OPCBrowser(COMOPCBrowser browser)
		{
			this.browser = browser;
		}

		~OPCBrowser()
		{
			browser = null;
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}

		public static bool operator ==(OPCBrowser b1, OPCBrowser b2)
		{
			// Casting to object makes the null checks below plain reference comparisons; writing
			// b1 == null would re-enter this operator and recurse.
			object o_b1 = b1;
			object o_b2 = b2;
			if(o_b1 == null && o_b2 == null)
			{
				return true;
			}
			if(o_b1 == null || o_b2 == null)
			{
				return false;
			}
			return b1.browser == b2.browser;
		}

		public static bool operator !=(OPCBrowser b1, OPCBrowser b2)
		{
			return !(b1 == b2);
		}

		public override bool Equals(object o)
		{
			// The exact type match means an instance of a derived class never equals an
			// OPCBrowser.
			if(o != null && o.GetType() == typeof(OPCBrowser))
			{
				OPCBrowser o1 = (OPCBrowser)o;
				return o1.browser == browser;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return browser.GetHashCode();
		}

		public OPCNamespaceTypes Organization
		{
			get
			{
				return (OPCNamespaceTypes)browser.Organization;
			}				
		}

		public string Filter
		{
			get
			{
				return browser.Filter;
			}
			set
			{
				browser.Filter = value;
			}
		}

		public short DataType
		{
			get
			{
				return browser.DataType;
			}
			set
			{
				browser.DataType = value;
			}
		}

		public int AccessRights
		{
			get
			{
				return browser.AccessRights;
			}
			set
			{
				browser.AccessRights = value;
			}
		}

		public string CurrentPosition
		{
			get
			{
				return browser.CurrentPosition;
			}
		}

		public int Count
		{
			get
			{
				return browser.Count;
			}
		}
		
		public string this[Object ItemSpecifier]
		{
			get
			{
				// Convert.ToInt32 turns the specifier into the integer passed to the browser, so
				// 3, 3L and the string "3" read the same entry, a non-numeric string throws
				// FormatException, and null becomes 0.
				return browser[Convert.ToInt32(ItemSpecifier)];
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return browser.GetEnumerator();
		}

		public void ShowBranches()
		{
			browser.ShowBranches();
		}

		public void ShowLeafs(bool Flat)
		{
			browser.ShowLeafs(Flat);
		}

		public void ShowLeafs()
		{
			// Type.Missing leaves the optional COM Flat argument unset instead of passing a value.
			browser.ShowLeafs(System.Type.Missing);
		}

		public void MoveUp()
		{
			browser.MoveUp();
		}

		public void MoveToRoot()
		{
			browser.MoveToRoot();
		}

		public void MoveDown(string Branch)
		{
			browser.MoveDown(Branch);
		}

		public void MoveTo(string[] Branches)
		{
			System.Array a_Branches = Util.CreateOneBasedArray(Branches, typeof(string));
			browser.MoveTo(ref a_Branches);
		}

		public string GetItemID(string Leaf)
		{
			return browser.GetItemID(Leaf);
		}

		public string[] GetAccessPaths(string ItemID)
		{
			// Returns null both when the server returns no array and when it throws
			// NotImplementedException; any other exception reaches the caller.
			try
			{
				System.Array a_Paths = (System.Array)browser.GetAccessPaths(ItemID);
				if(a_Paths != null)
				{
					return (string[])Util.CreateZeroBasedArray(a_Paths, typeof(string));
				}
			}
			catch(System.NotImplementedException)
			{
			}
			return null;
		}
	}
}
