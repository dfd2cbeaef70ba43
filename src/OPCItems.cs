/*
 * Wraps the COM item collection of one group, forwarding defaults, lookups and bulk operations and
 * wrapping each returned COM item in a new OPCItem. Bulk methods take .NET arrays and pass them
 * through Util.CreateOneBasedArray before the COM call. The arrays that come back are turned into
 * int[] with Util.CreateZeroBasedArray. Any optional per-item input that an overload leaves out is
 * sent as Type.Missing. Enumeration goes through a private enumerator that wraps each element the
 * same way the indexer does.
 */
using System;
using System.Collections;

namespace DRASAREN.Interop
{

/// <summary>
/// Represents the collection of OPC Items, exposes the standard methods of COM OPC Interface OPCItemMgr.
/// </summary>
public class OPCItems
{
	/// <summary>
	/// The wrapped COM collection; GetHashCode and every forwarding member dereference it.
	/// </summary>
	private COMOPCItems items;
	internal OPCItems ( COMOPCItems items )
	{
		this.items = items;
	}
	~OPCItems ()
	{
		items = null;
	}
    /// <summary>
    /// Null-safe comparison of the wrapped collections, so separately created wrappers around one
    /// collection are equal.
    /// </summary>
    public static bool operator == ( OPCItems i1, OPCItems i2 )
    {
        if (((object )i1 == null) && ((object )i2 == null)) return true;
        if (((object )i1 == null) || ((object )i2 == null)) return false;

        return i1.items == i2.items;
    }

    public static bool operator != ( OPCItems i1, OPCItems i2 )
    {
        return !( i1 == i2 );
    }

    /// <summary>
    /// Matches only the exact type OPCItems, not derived ones.
    /// </summary>
    public override bool Equals ( object o )
    {
        if ( o != null && o.GetType () == typeof ( OPCItems ) )
        {
            OPCItems i1 = ( OPCItems )o;
            return i1.items == this.items;
        }
        else return false;
    }

    public override int GetHashCode ()
    {
        return items.GetHashCode ();
    }

	/// <summary>
	/// A new OPCGroup wrapper is built on every read, or null when the COM collection reports no
	/// parent.
	/// </summary>
	public OPCGroup Parent { get { COMIOPCGroup p = items.Parent; return p == null? null : new OPCGroup ( p ); } }

	public short DefaultRequestedDataType { get { return items.DefaultRequestedDataType ; } set { items.DefaultRequestedDataType = value ; } }
	public string DefaultAccessPath { get { return items.DefaultAccessPath; } set { items.DefaultAccessPath = value ; } }
	public bool DefaultIsActive { get { return items.DefaultIsActive ; } set { items.DefaultIsActive = value ; } }

	public int Count { get { return items.Count ; } }
	/// <summary>
	/// A public GetEnumerator lets foreach work by pattern even though the class implements no
	/// enumerable interface; each element comes back as a fresh OPCItem.
	/// </summary>
	public IEnumerator GetEnumerator () { return new ItemsEnumerator ( items.GetEnumerator () ); }

	/// <summary>
	/// The specifier goes through Convert.ToInt32, so a numeric string such as "2" selects the same
	/// item as the integer 2, null becomes 0, and a non-numeric string throws FormatException
	/// before the COM call.
	/// </summary>
	public OPCItem this [ object ItemSpecifier ]  { get { COMOPCItem i = items[ Convert.ToInt32 ( ItemSpecifier ) ] ; return i == null? null : new OPCItem ( i ); } }
	/// <summary>
	/// Both this lookup and AddItem return null instead of a wrapper when the COM side returns
	/// null.
	/// </summary>
	public OPCItem GetOPCItem ( int ServerHandle ) { COMOPCItem i = items.GetOPCItem ( ServerHandle ); return i == null? null : new OPCItem ( i ); } 

	public OPCItem AddItem ( string ItemID, int ClientHandle ) { COMOPCItem i = items.AddItem ( ItemID, ClientHandle ); return i == null? null : new OPCItem ( i ); } 

	/// <summary>
	/// NumItems is forwarded as given and is not checked against the array lengths. The item IDs
	/// and client handles are passed by ref after conversion, while the optional data types and
	/// access paths go in as plain objects. Both out arrays must convert to int[], or the casts
	/// throw InvalidCastException.
	/// </summary>
	public void AddItems ( int NumItems, string[] ItemIDs, int[] ClientHandles, out int[] ServerHandles, out int[] Errors, short[] RequestedDataTypes, string[] AccessPaths )
	{
		Array _ItemIDs = Util.CreateOneBasedArray ( ItemIDs, typeof ( string ) );
		Array _ClientHandles = Util.CreateOneBasedArray ( ClientHandles, typeof ( Int32 ) );
		Array _ServerHandles, _Errors;
		object _RequestedDataTypes = Util.CreateOneBasedArray ( RequestedDataTypes, typeof ( Int16 ) );
		object _AccessPaths = Util.CreateOneBasedArray ( AccessPaths, typeof ( String ) );

		items.AddItems ( NumItems, ref _ItemIDs, ref _ClientHandles, out _ServerHandles, out _Errors, _RequestedDataTypes, _AccessPaths );

		ServerHandles = ( int[] ) Util.CreateZeroBasedArray ( _ServerHandles, typeof ( Int32 ) );
		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	/// <summary>
	/// Same as the full overload, but the access paths are sent as Type.Missing so the COM call
	/// treats them as omitted.
	/// </summary>
	public void AddItems ( int NumItems, string[] ItemIDs, int[] ClientHandles, out int[] ServerHandles, out int[] Errors, short[] RequestedDataTypes )
	{
		Array _ItemIDs = Util.CreateOneBasedArray ( ItemIDs, typeof ( string ) );
		Array _ClientHandles = Util.CreateOneBasedArray ( ClientHandles, typeof ( Int32 ) );
		Array _ServerHandles, _Errors;
		Array _RequestedDataTypes = Util.CreateOneBasedArray ( RequestedDataTypes, typeof ( Int16 ) );
		object _AccessPaths = Type.Missing;

		items.AddItems ( NumItems, ref _ItemIDs, ref _ClientHandles, out _ServerHandles, out _Errors, _RequestedDataTypes, _AccessPaths );

		ServerHandles = ( int[] ) Util.CreateZeroBasedArray ( _ServerHandles, typeof ( Int32 ) );
		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	/// <summary>
	/// Here the requested data types are the argument sent as Type.Missing.
	/// </summary>
	public void AddItems ( int NumItems, string[] ItemIDs, int[] ClientHandles, out int[] ServerHandles, out int[] Errors, string[] AccessPaths )
	{
		Array _ItemIDs = Util.CreateOneBasedArray ( ItemIDs, typeof ( string ) );
		Array _ClientHandles = Util.CreateOneBasedArray ( ClientHandles, typeof ( Int32 ) );
		Array _ServerHandles, _Errors;
		object _RequestedDataTypes = Type.Missing;
		Array _AccessPaths = Util.CreateOneBasedArray ( AccessPaths, typeof ( String ) );

		items.AddItems ( NumItems, ref _ItemIDs, ref _ClientHandles, out _ServerHandles, out _Errors, _RequestedDataTypes, _AccessPaths );

		ServerHandles = ( int[] ) Util.CreateZeroBasedArray ( _ServerHandles, typeof ( Int32 ) );
		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	/// <summary>
	/// Both optional arguments are omitted, leaving only the IDs and client handles.
	/// </summary>
	public void AddItems ( int NumItems, string[] ItemIDs, int[] ClientHandles, out int[] ServerHandles, out int[] Errors )
	{
		Array _ItemIDs = Util.CreateOneBasedArray ( ItemIDs, typeof ( string ) );
		Array _ClientHandles = Util.CreateOneBasedArray ( ClientHandles, typeof ( Int32 ) );
		object _RequestedDataTypes = Type.Missing, _AccessPaths = Type.Missing;
		Array _ServerHandles, _Errors;

		items.AddItems ( NumItems, ref _ItemIDs, ref _ClientHandles, out _ServerHandles, out _Errors, _RequestedDataTypes, _AccessPaths );

		ServerHandles = ( int[] ) Util.CreateZeroBasedArray ( _ServerHandles, typeof ( Int32 ) );
		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	/// <summary>
	/// The server handles pick the items to remove; only an error array comes back.
	/// </summary>
	public void Remove ( int NumItems, int[] ServerHandles, out int[] Errors )
	{
		Array _ServerHandles = Util.CreateOneBasedArray( ServerHandles , typeof ( Int32 ) );
		Array _Errors;

		items.Remove ( NumItems, ref _ServerHandles, out _Errors );

		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	/// <summary>
	/// Takes the same inputs as AddItems minus the client handles and returns only an error array;
	/// the overloads below omit data types, access paths or both by passing Type.Missing.
	/// </summary>
	public void Validate ( int NumItems, string[] ItemIDs, out int[] Errors, short[] RequestedDataTypes, string[] AccessPaths )
	{
		Array _ItemIDs = Util.CreateOneBasedArray ( ItemIDs, typeof ( String ) );
		Array _Errors;
		object _RequestedDataTypes = Util.CreateOneBasedArray ( RequestedDataTypes, typeof ( Int16 ) );
		object _AccessPaths = Util.CreateOneBasedArray ( AccessPaths, typeof ( String ) );

		items.Validate ( NumItems, ref _ItemIDs, out _Errors, _RequestedDataTypes, _AccessPaths );

		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	public void Validate ( int NumItems, string[] ItemIDs, out int[] Errors, short[] RequestedDataTypes )
	{
		Array _ItemIDs = Util.CreateOneBasedArray ( ItemIDs, typeof ( String ) );
		Array _Errors;
		Array _RequestedDataTypes = Util.CreateOneBasedArray ( RequestedDataTypes, typeof ( Int16 ) );
		object _AccessPaths = Type.Missing;

		items.Validate ( NumItems, ref _ItemIDs, out _Errors, _RequestedDataTypes, _AccessPaths );

		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	public void Validate ( int NumItems, string[] ItemIDs, out int[] Errors, string[] AccessPaths )
	{
		Array _ItemIDs = Util.CreateOneBasedArray ( ItemIDs, typeof ( String ) );
		Array _Errors;
		object _RequestedDataTypes = Type.Missing;
		Array _AccessPaths = Util.CreateOneBasedArray ( AccessPaths, typeof ( String ) );

		items.Validate ( NumItems, ref _ItemIDs, out _Errors, _RequestedDataTypes, _AccessPaths );

		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	public void Validate ( int NumItems, string[] ItemIDs, out int[] Errors )
	{
		Array _ItemIDs = Util.CreateOneBasedArray ( ItemIDs, typeof ( String ) );
		Array _Errors;
		object _RequestedDataTypes = Type.Missing, _AccessPaths = Type.Missing;

		items.Validate ( NumItems, ref _ItemIDs, out _Errors, _RequestedDataTypes, _AccessPaths );

		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	/// <summary>
	/// One ActiveState value is applied to the whole list of server handles rather than one per
	/// item.
	/// </summary>
	public void SetActive ( int NumItems, int[] ServerHandles, bool ActiveState, out int[] Errors )
	{
		Array _ServerHandles = Util.CreateOneBasedArray ( ServerHandles, typeof ( Int32 ) );
		Array _Errors;

		items.SetActive ( NumItems, ref _ServerHandles, ActiveState, out _Errors );

		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	/// <summary>
	/// The two handle arrays are converted independently; the COM call receives the server handles
	/// before the client handles whatever order they are built in.
	/// </summary>
	public void SetClientHandles ( int NumItems, int[] ServerHandles, int[] ClientHandles, out int[] Errors )
	{
		Array _ClientHandles = Util.CreateOneBasedArray ( ClientHandles, typeof ( Int32 ) ) ;
		Array _ServerHandles = Util.CreateOneBasedArray ( ServerHandles, typeof ( Int32 ) );
		Array _Errors;

		items.SetClientHandles ( NumItems, ref _ServerHandles, ref _ClientHandles, out _Errors );
	
		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	/// <summary>
	/// The requested data types arrive as int[] and are converted with Int32, unlike the Int16
	/// arrays that AddItems and Validate build.
	/// </summary>
	public void SetDataTypes ( int NumItems, int[] ServerHandles, int[] RequestedDataTypes, out int[] Errors )
	{
		Array _ServerHandles = Util.CreateOneBasedArray ( ServerHandles, typeof ( Int32 ) );
		Array _RequestedDataTypes = Util.CreateOneBasedArray ( RequestedDataTypes, typeof ( Int32 ) );
		Array _Errors;

		items.SetDataTypes ( NumItems, ref _ServerHandles, ref _RequestedDataTypes, out _Errors );

		Errors = ( int[] ) Util.CreateZeroBasedArray ( _Errors, typeof ( Int32 ) );
	}

	#region ItemsEnumerator
	/// <summary>
	/// Adapts the COM collection's enumerator, passing MoveNext and Reset through unchanged and
	/// wrapping only Current.
	/// </summary>
	private class ItemsEnumerator : IEnumerator
	{
		private IEnumerator enumerator;
		internal ItemsEnumerator ( IEnumerator enumerator )
		{
			this.enumerator = enumerator;
		}
		public object Current
		{
			get
			{
				// Each read of Current builds a new OPCItem, so repeated reads give distinct
				// wrappers that still compare equal; an element that is not a COMOPCItem throws
				// InvalidCastException here.
				COMOPCItem i = ( COMOPCItem ) enumerator.Current;
				return i == null ? null : new OPCItem ( i );
			}
		}
		public bool MoveNext () { return enumerator.MoveNext () ; }
		public void Reset ()	{ enumerator.Reset () ; }
	}
	#endregion
}	// OPCItems
}
