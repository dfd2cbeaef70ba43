/*
 * Wraps the COM collection of OPC groups. It forwards the default settings for new groups, adds,
 * looks up, removes and connects groups, and wraps each COM group it hands out in a new OPCGroup.
 * As in OPCGroup, construction registers a private sink on the collection's connection point. The
 * sink forwards GlobalDataChange to the wrapper through a weak reference, and the finalizer
 * unregisters it with the saved cookie. Enumeration goes through a private enumerator that wraps
 * each element as it is read.
 */
namespace DRASAREN.Interop
{
	using System;
	using System.Runtime.InteropServices;

	public class OPCGroups
	{
		private OPCGroupsEventMulticaster eventMulticaster;
		private COMIOPCGroups groups;
		/// <summary>
		/// Cookie from Advise, kept so the finalizer can call Unadvise.
		/// </summary>
		private int cookie;

		
		internal OPCGroups(COMIOPCGroups groups)
		{
			this.groups = groups;
			eventMulticaster = new OPCGroupsEventMulticaster(this);

			UCOMIConnectionPointContainer cpc = (UCOMIConnectionPointContainer)groups;
			UCOMIConnectionPoint cp;
			Guid g = typeof(DRASAREN.Interop.DIOPCGroupsEvent).GUID;
			cpc.FindConnectionPoint(ref g, out cp);
			cp.Advise(eventMulticaster, out cookie);
		}

		~OPCGroups()
		{
			// A failed Unadvise is ignored, since an exception escaping a finalizer would end the
			// process.
			try
			{
				if(cookie != -1)
				{
					UCOMIConnectionPointContainer cpc = (UCOMIConnectionPointContainer)groups;
					UCOMIConnectionPoint cp;
					Guid g = typeof(DRASAREN.Interop.DIOPCGroupsEvent).GUID;
					cpc.FindConnectionPoint(ref g, out cp);
					cp.Unadvise(cookie);
				}
			}
			catch
			{
			}
			groups = null;
		}

		public static bool operator ==(OPCGroups g1, OPCGroups g2)
		{
			object o_g1 = g1;
			object o_g2 = g2;
			if(o_g1 == null && o_g2 == null)
			{
				return true;
			}
			if(o_g1 == null || o_g2 == null)
			{
				return false;
			}
			// Equality follows the wrapped COM collection, not the wrapper instance.
			return g1.groups == g2.groups;
		}

		public static bool operator !=(OPCGroups g1, OPCGroups g2)
		{
			return !(g1 == g2);
		}

		public override bool Equals(object o)
		{
			if(o != null && o.GetType() == typeof(OPCGroups))
			{
				OPCGroups o1 = (OPCGroups)o;
				return o1.groups == groups;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return groups.GetHashCode();
		}


		public OPCServer Parent
		{
			get
			{
				return (OPCServer)OPCServer.RCW2Wrapper[groups.Parent];
			}
		}

		/// <summary>
		/// The DefaultGroup properties are plain pass-throughs to the COM collection, with no
		/// validation here.
		/// </summary>
		public bool DefaultGroupIsActive
		{
			set
			{
				groups.DefaultGroupIsActive = value;
			}
			get
			{
				return groups.DefaultGroupIsActive;
			}
		}

		public int DefaultGroupUpdateRate
		{
			set
			{
				groups.DefaultGroupUpdateRate = value;
			}
			get
			{
				return groups.DefaultGroupUpdateRate;
			}
		}

		public float DefaultGroupDeadband
		{
			set
			{
				groups.DefaultGroupDeadband = value;
			}
			get
			{
				return groups.DefaultGroupDeadband;
			}
		}

		public int DefaultGroupLocaleID
		{
			set
			{
				groups.DefaultGroupLocaleID = value;
			}
			get
			{
				return groups.DefaultGroupLocaleID;
			}
		}

		public int DefaultGroupTimeBias
		{
			set
			{
				groups.DefaultGroupTimeBias = value;
			}
			get
			{
				return groups.DefaultGroupTimeBias;
			}
		}

		public int Count
		{
			get
			{
				return groups.Count;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			// The COM enumerator is wrapped so that foreach yields OPCGroup objects rather than
			// raw COM groups.
			return new GroupsEnumerator(groups.GetEnumerator());
		}

		public OPCGroup this[Object ItemSpecifier]
		{
			get
			{
				// Each lookup returns a new wrapper with its own sink. Handlers attached to one
				// returned OPCGroup are therefore not raised through another, even though the two
				// compare equal.
				COMIOPCGroup g = groups[ItemSpecifier];
				if(g != null)
				{
					return new OPCGroup(g);
				}
				return null;
			}
		}

		public OPCGroup Add(string Name)
		{
			// Wrapping the new group immediately also registers its event sink in the OPCGroup
			// constructor.
			return new OPCGroup(groups.Add(Name));
		}

		public OPCGroup Add()
		{
			// Type.Missing leaves the optional name argument out of the COM call.
			return new OPCGroup(groups.Add(System.Type.Missing));
		}

		public OPCGroup GetOPCGroup(Object ItemSpecifier)
		{
			COMIOPCGroup g = groups.GetOPCGroup(ItemSpecifier);
			if(g != null)
			{
				return new OPCGroup(g);
			}
			return null;
		}

		public void RemoveAll()
		{
			groups.RemoveAll();
		}

		public void Remove(Object ItemSpecifier)
		{
			groups.Remove(ItemSpecifier);
		}

		public OPCGroup ConnectPublicGroup(string Name)
		{
			// A null result from the server is returned as null instead of being wrapped.
			COMIOPCGroup g = groups.ConnectPublicGroup(Name);
			if(g != null)
			{
				return new OPCGroup(g);
			}
			return null;
		}

		public void RemovePublicGroup(Object ItemSpecifier)
		{
			groups.RemovePublicGroup(ItemSpecifier);
		}

		public event GlobalDataChangeEventHandler GlobalDataChange;

		/// <summary>
		/// The sink has already converted these arrays, so unlike OPCGroup the copying happens even
		/// when no handler is subscribed.
		/// </summary>
		internal void RaiseOnGlobalDataChange(int TransactionID, int GroupHandle, int NumItems, int[] ClientHandles, object[] ItemValues, int[] Qualities, DateTime[] Timestamps)
		{
			if(GlobalDataChange != null)
			{
				GlobalDataChange(TransactionID, GroupHandle, NumItems, ClientHandles, ItemValues, Qualities, Timestamps);
			}
		}

		//---------------------------------------------------------------------//
		// OPCGroups internal events forwarder.                                //
		//---------------------------------------------------------------------//
		private class OPCGroupsEventMulticaster : DIOPCGroupsEvent
		{
			/// <summary>
			/// Weak for the same reason as in OPCGroup: a strong reference would keep the wrapper
			/// alive and its finalizer would never unregister the sink.
			/// </summary>
			private System.WeakReference parent;

			internal OPCGroupsEventMulticaster(OPCGroups parent)
			{
				this.parent = new System.WeakReference(parent);
			}
        
			[DispId(1)] 
			public virtual void GlobalDataChange([In] int TransactionID, [In] int GroupHandle, [In] int NumItems, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ClientHandles, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ItemValues, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Qualities, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Timestamps)
			{
				// Conversion, dispatch and handler exceptions are all swallowed so that none reach
				// the server's callback.
				try
				{
					if (parent.IsAlive)
					{
						int[] a_Handles = (int[])Util.CreateZeroBasedArray(ClientHandles, typeof(int));
						object[] a_Values = (object[])Util.CreateZeroBasedArray(ItemValues, typeof(object));
						int[] a_Qualities = (int[])Util.CreateZeroBasedArray(Qualities, typeof(int));
						DateTime[] a_TimeStamps = (DateTime[])Util.CreateZeroBasedArray(Timestamps, typeof(DateTime));
						((OPCGroups)parent.Target).RaiseOnGlobalDataChange(TransactionID, GroupHandle, NumItems, a_Handles, a_Values, a_Qualities, a_TimeStamps);
					}
				}
				catch
				{
				}
			}
		}

		//--------------------------------------------------------------------//
		// OPCGroups specific enumerator for foreach statement                //
		//--------------------------------------------------------------------//
		private class GroupsEnumerator : System.Collections.IEnumerator
		{
			private System.Collections.IEnumerator enumerator;

			internal GroupsEnumerator(System.Collections.IEnumerator enumerator)
			{
				this.enumerator = enumerator;
			}

			public Object Current
			{
				get
				{
					// Every read of Current builds a new OPCGroup and registers another sink. An
					// element that is not a COMIOPCGroup throws InvalidCastException, and a null
					// element gives null.
					COMIOPCGroup g = (COMIOPCGroup)enumerator.Current;
					if (g != null)
					{
						return new OPCGroup(g);
					}
					return null;
				}
			}

			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}

			public void Reset()
			{
				enumerator.Reset();
			}
		}
		/// <summary>
		/// The handler receives zero-based arrays that the sink has already converted, along with
		/// the group handle from the server.
		/// </summary>
		public delegate void GlobalDataChangeEventHandler(int TransactionID, int GroupHandle, int NumItems, int[] ClientHandles, object[] ItemValues, int[] Qualities, DateTime[] TimeStamps);
	}
}
