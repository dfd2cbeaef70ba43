/*
 * Wraps a single COM OPC item and forwards every property, read and write to it, adding only type
 * conversions and equality. The Read overloads fill just the outputs the caller asks for and pass
 * Type.Missing for the rest. The collection, its enumerator and its indexers create wrappers
 * freely, so equality and hashing go by the wrapped item rather than by wrapper identity.
 */
using System;

namespace DRASAREN.Interop
{    

/// <summary>
/// Represents an OPC Item, exposes the standard methods of COM OPC Interfaces: OPCItemState, OPCItemMgr, OPCSyncIO, OPCAsyncIO2
/// </summary>
public class OPCItem
{
	/// <summary>
	/// The wrapped COM item; every member reads or writes through it, and GetHashCode throws if it
	/// is null.
	/// </summary>
	private COMOPCItem item;
	internal OPCItem ( COMOPCItem item )
	{
		this.item = item;
	}
	/// <summary>
	/// Only drops the reference to the wrapped item; nothing is called on it.
	/// </summary>
	~OPCItem ()
	{
		item = null;
	}
    /// <summary>
    /// Two null wrappers are equal and one null is not; otherwise the wrapped items are compared,
    /// so two wrappers made separately around the same item are equal.
    /// </summary>
    public static bool operator == ( OPCItem i1, OPCItem i2 )
    {
        if (((object )i1 == null) && ((object )i2 == null)) return true;
        if (((object )i1 == null) || ((object )i2 == null)) return false;

        return i1.item == i2.item;
    }

    public static bool operator != ( OPCItem i1, OPCItem i2 )
    {
        return !( i1 == i2 );
    }

    /// <summary>
    /// Requires the exact type OPCItem, so an instance of a derived class is never equal, even
    /// around the same item.
    /// </summary>
    public override bool Equals ( object o )
    {
        if ( o != null && o.GetType () == typeof ( OPCItem ) )
        {
            OPCItem i1 = ( OPCItem )o;
            return i1.item == this.item;
        }
        else return false;
    }

    public override int GetHashCode ()
    {
        return item.GetHashCode ();
    }
	
	public OPCGroup Parent { get { COMIOPCGroup p = item.Parent; return p == null ? null : new OPCGroup ( p ); } }
	public int ClientHandle { get { return item.ClientHandle; } set { item.ClientHandle = value; } }
	public int ServerHandle { get { return item.ServerHandle; } }
	public string AccessPath { get { return item.AccessPath; } }
	public int AccessRights { get { return item.AccessRights; } }
	public string ItemID { get { return item.ItemID; } }
	public bool IsActive { get { return item.IsActive; } set { item.IsActive = value; } }
	public short RequestedDataType { get { return item.RequestedDataType; } set { item.RequestedDataType = value; } }

	public object Value { get { return item.Value; } }
	public int Quality { get { return item.Quality; } }
	public DateTime TimeStamp { get { return item.TimeStamp; } }
	public short CanonicalDataType { get { return item.CanonicalDataType; } }

	/// <summary>
	/// A server that throws NotImplementedException here yields 0 and null; any other exception
	/// still propagates.
	/// </summary>
	public short EUType { get { try { return item.EUType; } catch (System.NotImplementedException ) { return 0 ; } } }
	public object EUInfo { get { try { return item.EUInfo; } catch (System.NotImplementedException ) { return null ; } } }

	public void Read ( OPCDataSource Source, out object Value, out int Quality, out DateTime TimeStamp )
	{
		// Value is set to null because a ref argument must be definitely assigned, and
		// Convert.ToInt32 turns a null quality into 0.
		object _Quality = null, _TimeStamp = null;
		Value = null;
		item.Read ( ( short ) Source, ref Value, ref _Quality, ref _TimeStamp );
		Quality = Convert.ToInt32 ( _Quality ) ;
		// The timestamp arrives as a DateTime, as interop marshals a VT_DATE. Null converts to
		// DateTime.MinValue.
		TimeStamp = Convert.ToDateTime ( _TimeStamp );
	}

	public void Read ( OPCDataSource Source, out int Quality, out DateTime TimeStamp )
	{
		// Type.Missing marks the value argument as omitted in the COM call, so no value is
		// requested.
		object _Value = Type.Missing, _Quality = null, _TimeStamp = null;
		item.Read ( ( short ) Source, ref _Value, ref _Quality, ref _TimeStamp );
		Quality = Convert.ToInt32 ( _Quality ) ;
		TimeStamp = Convert.ToDateTime ( _TimeStamp ) ;
	}

	public void Read ( OPCDataSource Source, out object Value, out DateTime TimeStamp )
	{
		object _Quality = Type.Missing, _TimeStamp = null;
		Value = null;
		item.Read ( ( short ) Source, ref Value, ref _Quality, ref _TimeStamp );
		TimeStamp = Convert.ToDateTime ( _TimeStamp );
	}

	public void Read ( OPCDataSource Source, out object Value, out int Quality )
	{
		object _Quality = null, _TimeStamp = Type.Missing;
		Value = null;
		item.Read ( ( short ) Source, ref Value, ref _Quality, ref _TimeStamp );
		Quality = Convert.ToInt32 ( _Quality ) ;
	}

	public void Read ( OPCDataSource Source, out object Value )
	{
		object _Quality = Type.Missing, _TimeStamp = Type.Missing;
		Value = null;
		item.Read ( ( short ) Source, ref Value, ref _Quality, ref _TimeStamp );
	}

	public void Read ( OPCDataSource Source, out int Quality )
	{
		object _Value = Type.Missing, _TimeStamp = Type.Missing, _Quality = null;
		item.Read ( ( short ) Source, ref _Value, ref _Quality, ref _TimeStamp );
		Quality = Convert.ToInt32 ( _Quality ) ;
	}

	public void Read ( OPCDataSource Source, out DateTime TimeStamp )
	{
		object _Value = Type.Missing, _TimeStamp = null, _Quality = Type.Missing;
		item.Read ( ( short ) Source, ref _Value, ref _Quality, ref _TimeStamp );
		TimeStamp = Convert.ToDateTime ( _TimeStamp ) ;
	}

	public void Read ( OPCDataSource Source )
	{
		// All three outputs are passed as Type.Missing, so the call performs the read and nothing
		// is handed back to the caller.
		object _Value = Type.Missing, _TimeStamp = Type.Missing, _Quality = Type.Missing;
		item.Read ( ( short ) Source, ref _Value, ref _Quality, ref _TimeStamp );
	}

	/// <summary>
	/// Passes the value straight to the item with no conversion.
	/// </summary>
	public void Write ( object Value )
	{
		item.Write ( Value );
	}

}
}
