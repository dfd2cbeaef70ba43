// Stand-in for the automation server's address-space browser: there is no COM here. Branches are
// the dotted prefixes of the simulated server's ItemIDs, leaves their last parts. Compiled only
// beside src/, by the tests and the example.
namespace DRASAREN.Interop.Stubs
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;

	internal class AutomationBrowser : COMOPCBrowser
	{
		private readonly RobotSimulation device;
		private string position = "";
		private List<string> shown = new List<string>();

		public AutomationBrowser(RobotSimulation device)
		{
			this.device = device;
		}

		public int Organization { get { return (int)OPCNamespaceTypes.OPCHierarchical; } }
		public string Filter { get; set; } = "";
		public short DataType { get; set; }
		public int AccessRights { get; set; }
		public string CurrentPosition { get { return position; } }
		public int Count { get { return shown.Count; } }

		/// <summary>
		/// A 1-based index into what ShowBranches or ShowLeafs listed.
		/// </summary>
		public string this[object ItemSpecifier]
		{
			get
			{
				int index = Convert.ToInt32(ItemSpecifier);
				if (index < 1 || index > shown.Count)
				{
					throw Hresult.Error(Hresult.E_INVALIDARG);
				}
				return shown[index - 1];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return shown.GetEnumerator();
		}

		public void ShowBranches()
		{
			shown = Below().Select(Rest).Where(rest => rest.Contains('.')).Select(rest => rest.Split('.')[0]).Distinct().Where(Matches).ToList();
		}

		/// <summary>
		/// The leaves at the position that pass the filters; Flat lists every leaf below it by
		/// its full ItemID.
		/// </summary>
		public void ShowLeafs(object Flat)
		{
			bool flat = Flat is bool && (bool)Flat;
			shown = Below().Where(tag => (DataType == 0 || tag.CanonicalDataType == DataType) && (tag.AccessRights & AccessRights) == AccessRights)
				.Select(tag => flat ? tag.ItemID : Rest(tag)).Where(name => flat || !name.Contains('.')).Where(Matches).ToList();
		}

		public void MoveUp()
		{
			position = position.Substring(0, Math.Max(position.LastIndexOf('.'), 0));
		}

		public void MoveToRoot()
		{
			position = "";
		}

		public void MoveDown(string Branch)
		{
			MoveTo(Path(Branch));
		}

		/// <summary>
		/// The path from the root, one branch per element; an empty one is the root.
		/// </summary>
		public void MoveTo(ref Array Branches)
		{
			MoveTo(string.Join(".", (string[])Util.CreateZeroBasedArray(Branches, typeof(string))));
		}

		public string GetItemID(string Leaf)
		{
			return Path(Leaf);
		}

		public object GetAccessPaths(string ItemID)
		{
			return device.Get(ItemID).AccessPaths;
		}

		/// <summary>
		/// The name joined to the position, or the name itself at the root.
		/// </summary>
		private string Path(string name)
		{
			return position == "" ? name : position + "." + name;
		}

		/// <summary>
		/// The tags below the position.
		/// </summary>
		private IEnumerable<Tag> Below()
		{
			return device.Tags.Where(tag => tag.ItemID.StartsWith(Path(""), StringComparison.Ordinal));
		}

		/// <summary>
		/// The part of the tag's ItemID below the position.
		/// </summary>
		private string Rest(Tag tag)
		{
			return tag.ItemID.Substring(Path("").Length);
		}

		/// <summary>
		/// Moves to a branch given by its dotted path from the root; an unknown one is E_INVALIDARG.
		/// </summary>
		private void MoveTo(string path)
		{
			if (path != "" && !device.Tags.Exists(tag => tag.ItemID.StartsWith(path + ".", StringComparison.Ordinal)))
			{
				throw Hresult.Error(Hresult.E_INVALIDARG);
			}
			position = path;
		}

		/// <summary>
		/// Whether the name fits the Filter, where * is any text and ? any one character.
		/// </summary>
		private bool Matches(string name)
		{
			return string.IsNullOrEmpty(Filter) || Regex.IsMatch(name, "^" + Regex.Escape(Filter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
		}
	}
}
