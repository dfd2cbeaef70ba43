/*
 * Wraps one COM OPC group, forwarding its properties and its read, write, refresh and cancel
 * calls, and turns the group's COM events into .NET events. Constructing a wrapper registers a
 * private sink on the group's connection point. The server calls the sink, which reaches back to
 * the wrapper through a weak reference and calls the internal RaiseOn methods. Those methods copy
 * the arrays through Util.CreateZeroBasedArray and invoke the public events. The finalizer
 * unregisters the sink with the cookie saved at construction.
 */
namespace DRASAREN.Interop
{
	using System;
	using System.Runtime.InteropServices;

	public class OPCGroup
	{
		/// <summary>
		/// Created per wrapper, so each OPCGroup instance has its own sink and raises its own copy
		/// of every event.
		/// </summary>
		private OPCGroupEventMulticaster eventMulticaster;
		private COMIOPCGroup group;
		/// <summary>
		/// Registration cookie returned by Advise; the finalizer needs it to call Unadvise.
		/// </summary>
		private int cookie;

		internal OPCGroup(COMIOPCGroup group)
		{
			this.group = group;
			eventMulticaster = new OPCGroupEventMulticaster(this);

			// The cast queries the COM object for the connection point container interface and
			// throws InvalidCastException out of the constructor if the group lacks it.
			UCOMIConnectionPointContainer cpc = (UCOMIConnectionPointContainer)group;
			UCOMIConnectionPoint cp;
			// The connection point is found by the GUID of DIOPCGroupEvent, the interface the sink
			// implements, so the server calls the sink through that interface.
			Guid g = typeof(DRASAREN.Interop.DIOPCGroupEvent).GUID;
			cpc.FindConnectionPoint(ref g, out cp);
			cp.Advise(eventMulticaster, out cookie);
		}

		~OPCGroup()
		{
			// Exceptions are swallowed because an exception escaping a finalizer would terminate
			// the process.
			try
			{
				if(cookie != -1)
				{
					UCOMIConnectionPointContainer cpc = (UCOMIConnectionPointContainer)group;
					UCOMIConnectionPoint cp;
					Guid g = typeof(DRASAREN.Interop.DIOPCGroupEvent).GUID;
					cpc.FindConnectionPoint(ref g, out cp);
					cp.Unadvise(cookie);
				}
			}
			catch
			{
			}
			group = null;
		}

		public static bool operator ==(OPCGroup g1, OPCGroup g2)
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
			// Wrappers are equal when they hold the same COM group, so separate wrappers that
			// OPCGroups returns for one group compare equal even though each has its own sink.
			return g1.group == g2.group;
		}

		public static bool operator !=(OPCGroup g1, OPCGroup g2)
		{
			return !(g1 == g2);
		}

		public override bool Equals(object o)
		{
			// The exact type match means an instance of a derived class never equals an OPCGroup.
			if(o != null && o.GetType() == typeof(OPCGroup))
			{
				OPCGroup o1 = (OPCGroup)o;
				return o1.group == group;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return group.GetHashCode();
		}

		public OPCServer Parent
		{
			get
			{
				// Looks up the object stored in OPCServer.RCW2Wrapper under the COM parent instead
				// of constructing a new OPCServer.
				return (OPCServer)OPCServer.RCW2Wrapper[group.Parent];
			}
		}

		public string Name
		{
			get
			{
				return group.Name;
			}
			set
			{
				group.Name = value;
			}
		}

		public bool IsPublic
		{
			get
			{
				return group.IsPublic;
			}
		}

		public bool IsActive
		{
			get
			{
				return group.IsActive;
			}
			set
			{
				group.IsActive = value;
			}
		}

		public  bool IsSubscribed
		{
			get
			{
				return group.IsSubscribed;
			}
			set
			{
				group.IsSubscribed = value;
			}
		}

		public int ClientHandle
		{
			get
			{
				return group.ClientHandle;
			}
			set
			{
				group.ClientHandle = value;
			}
		}

		public int ServerHandle
		{
			get
			{
				return group.ServerHandle;
			}
		}

		public int LocaleID
		{
			get
			{
				return group.LocaleID;
			}
			set
			{
				group.LocaleID = value;
			}
		}

		public int TimeBias
		{
			get
			{
				return group.TimeBias;
			}
			set
			{
				group.TimeBias = value;
			}
		}

		public float DeadBand
		{
			get
			{
				return group.DeadBand;
			}
			set
			{
				group.DeadBand = value;
			}
		}

		public int UpdateRate
		{
			get
			{
				return group.UpdateRate;
			}
			set
			{
				group.UpdateRate = value;
			}
		}


		public OPCItems OPCItems
		{
			get
			{
				// Each read builds a new OPCItems wrapper; null from the server gives null rather
				// than an empty wrapper.
				COMOPCItems items = group.OPCItems;
				if(items != null)
				{
					return new OPCItems(items);
				}
				return null;
			}
		}

		/// <summary>
		/// Qualities and timestamps travel as ref object arguments: null asks for them, while the
		/// shorter overloads pass Type.Missing to leave that optional argument out. This overload
		/// requests both, and returns null for either one the server leaves null.
		/// </summary>
		public void SyncRead(OPCDataSource Source, int NumItems, int[] ServerHandles, out object[] Values, out int[] Errors, out int[] Qualities, out DateTime[] TimeStamps)
		{
			// The COM method takes the handles as a ref System.Array built here; NumItems is
			// passed separately and is not checked against ServerHandles.Length.
			System.Array a_Handles = Util.CreateOneBasedArray(ServerHandles, typeof(int));

			System.Array a_Values, a_Errors;
			Object a_Qualities = null;
			Object a_TimeStamps = null;
			// The OPCDataSource value is cast explicitly to Int16 to match the COM signature.
			group.SyncRead((Int16)Source, NumItems, ref a_Handles, out a_Values, out a_Errors, ref a_Qualities, ref a_TimeStamps);

			Values = (Object[])Util.CreateZeroBasedArray(a_Values, typeof(Object));
			Errors = (int[])Util.CreateZeroBasedArray(a_Errors, typeof(int));
			if(a_Qualities != null)
				Qualities = (int[])Util.CreateZeroBasedArray((System.Array)a_Qualities, typeof(int));
			else
				Qualities = null;
			if (a_TimeStamps != null)
				TimeStamps = (DateTime[])Util.CreateZeroBasedArray((System.Array)a_TimeStamps, typeof(DateTime));
			else
				TimeStamps = null;
		}

		public void SyncRead(OPCDataSource Source, int NumItems, int[] ServerHandles, out Object[] Values, out int[] Errors, out int[] Qualities)
		{
			System.Array a_Handles = Util.CreateOneBasedArray(ServerHandles, typeof(int));

			System.Array a_Values, a_Errors;
			Object a_Qualities = null;
			// Type.Missing omits the timestamp argument, so only values, errors and qualities come
			// back.
			Object a_TimeStamps = System.Type.Missing;
			group.SyncRead((Int16)Source, NumItems, ref a_Handles, out a_Values, out a_Errors, ref a_Qualities, ref a_TimeStamps);
			Values = (Object[])Util.CreateZeroBasedArray(a_Values, typeof(Object));
			Errors = (int[])Util.CreateZeroBasedArray(a_Errors, typeof(int));
			if(a_Qualities != null)
				Qualities = (int[])Util.CreateZeroBasedArray((System.Array)a_Qualities, typeof(int));
			else
				Qualities = null;
		}

		public void SyncRead(OPCDataSource Source, int NumItems, int[] ServerHandles, out Object[] Values, out int[] Errors, out DateTime[] TimeStamps)
		{
			System.Array a_Handles = Util.CreateOneBasedArray(ServerHandles, typeof(int));

			System.Array a_Values = Util.CreateOneBasedArray(typeof(Object), NumItems);
			System.Array a_Errors;
			Object a_TimeStamps = null;
			// Here qualities are omitted with Type.Missing, while timestamps are requested with
			// null.
			Object a_Qualities = System.Type.Missing;
			group.SyncRead((Int16)Source, NumItems, ref a_Handles, out a_Values, out a_Errors, ref a_Qualities, ref a_TimeStamps);
			Values = (Object[])Util.CreateZeroBasedArray(a_Values, typeof(Object));
			Errors = (int[])Util.CreateZeroBasedArray(a_Errors, typeof(int));
			if(a_TimeStamps != null)
				TimeStamps = (DateTime[])Util.CreateZeroBasedArray((System.Array)a_TimeStamps, typeof(DateTime));
			else
				TimeStamps = null;
		}

		public void SyncRead(OPCDataSource Source, int NumItems, int[] ServerHandles, out Object[] Values, out int[] Errors)
		{
			System.Array a_Handles = Util.CreateOneBasedArray(ServerHandles, typeof(int));

			System.Array a_Values = Util.CreateOneBasedArray(typeof(Object), NumItems);
			System.Array a_Errors;
			// Both optional arrays are omitted, so only values and errors come back.
			Object a_Qualities = System.Type.Missing;
			Object a_TimeStamps = System.Type.Missing;
			group.SyncRead((Int16)Source, NumItems, ref a_Handles, out a_Values, out a_Errors, ref a_Qualities, ref a_TimeStamps);
			Values = (Object[])Util.CreateZeroBasedArray(a_Values, typeof(Object));
			Errors = (int[])Util.CreateZeroBasedArray(a_Errors, typeof(int));
		}


		/// <summary>
		/// Values are paired with ServerHandles by position. Both arrays go through
		/// Util.CreateOneBasedArray, and the returned errors are copied back through
		/// Util.CreateZeroBasedArray.
		/// </summary>
		public void SyncWrite(int NumItems, int[] ServerHandles, Object[] Values, out int[] Errors)
		{
			System.Array a_Handles = Util.CreateOneBasedArray(ServerHandles, typeof(int));
			System.Array a_Values = Util.CreateOneBasedArray(Values, typeof(Object));
			System.Array a_Errors;

			group.SyncWrite(NumItems, ref a_Handles, ref a_Values, out a_Errors);
			Errors = (int[])Util.CreateZeroBasedArray(a_Errors, typeof(int));
	
		}

		/// <summary>
		/// Only the request is sent here. The results are expected later through ASyncReadComplete,
		/// which carries a TransactionID, and the returned CancelID is the value ASyncCancel takes.
		/// </summary>
		public void ASyncRead(int NumItems, int[] ServerHandles, out int[] Errors, int TransactionID, out int CancelID)
		{
			System.Array a_Handles = Util.CreateOneBasedArray(ServerHandles, typeof(int));
			System.Array a_Errors;
			group.ASyncRead(NumItems, ref a_Handles, out a_Errors, TransactionID, out CancelID);
			Errors = (int[])Util.CreateZeroBasedArray(a_Errors, typeof(int));
		}

		public void ASyncWrite(int NumItems, int[] ServerHandles, Object[] Values, out int[] Errors, int TransactionID, out int CancelID)
		{
			System.Array a_Handles = Util.CreateOneBasedArray(ServerHandles, typeof(int));
			System.Array a_Values = Util.CreateOneBasedArray(Values, typeof(Object));
			System.Array a_Errors;
			group.ASyncWrite(NumItems, ref a_Handles, ref a_Values, out a_Errors, TransactionID, out CancelID);
			Errors = (int[])Util.CreateZeroBasedArray(a_Errors, typeof(int));
		}

		/// <summary>
		/// Nothing comes back here but CancelID; any resulting data can reach callers only through
		/// this class's events.
		/// </summary>
		public void ASyncRefresh(OPCDataSource Source, int TransactionID, out int CancelID)
		{
			group.ASyncRefresh((Int16)Source, TransactionID, out CancelID);
		}

		public void ASyncCancel(int CancelID)
		{
			group.ASyncCancel(CancelID);
		}

		public event DataChangeEventHandler DataChange;

		/// <summary>
		/// Called by the sink from the server's callback; when nothing is subscribed, the arrays
		/// are not converted at all. The casts to int[], object[] and DateTime[] require
		/// Util.CreateZeroBasedArray to return single-dimension zero-based arrays of those types.
		/// </summary>
		internal void RaiseOnDataChange(int TransactionID, int NumItems, System.Array ClientHandles, System.Array ItemValues, System.Array Qualities, System.Array TimeStamps)
		{
			if(DataChange != null)
			{
				int[] a_Handles = (int[])Util.CreateZeroBasedArray(ClientHandles, typeof(int));
				object[] a_Values = (object[])Util.CreateZeroBasedArray(ItemValues, typeof(object));
				int[] a_Qualities = (int[])Util.CreateZeroBasedArray(Qualities, typeof(int));
				DateTime[] a_TimeStamps = (DateTime[])Util.CreateZeroBasedArray(TimeStamps, typeof(DateTime));
				DataChange(TransactionID, NumItems, a_Handles, a_Values, a_Qualities, a_TimeStamps);
			}
		}

		public event ASyncReadCompleteEventHandler ASyncReadComplete;

		/// <summary>
		/// Follows the same pattern as RaiseOnDataChange, with an extra Errors array copied the
		/// same way.
		/// </summary>
		internal void RaiseOnASyncReadComplete(int TransactionID, int NumItems, System.Array ClientHandles, System.Array ItemValues, System.Array Qualities, System.Array TimeStamps, System.Array Errors)
		{
			if(ASyncReadComplete != null)
			{
				int[] a_Handles = (int[])Util.CreateZeroBasedArray(ClientHandles, typeof(int));
				object[] a_Values = (object[])Util.CreateZeroBasedArray(ItemValues, typeof(object));
				int[] a_Qualities = (int[])Util.CreateZeroBasedArray(Qualities, typeof(int));
				DateTime[] a_TimeStamps = (DateTime[])Util.CreateZeroBasedArray(TimeStamps, typeof(DateTime));
				int[] a_Errors = (int[])Util.CreateZeroBasedArray(Errors, typeof(int));
				ASyncReadComplete(TransactionID, NumItems, a_Handles, a_Values, a_Qualities, a_TimeStamps, a_Errors);
			}
		}

		public event ASyncWriteCompleteEventHandler ASyncWriteComplete;

		/// <summary>
		/// Skips conversion when no handler is subscribed; only handles and errors are copied.
		/// </summary>
		internal void RaiseOnASyncWriteComplete(int TransactionID, int NumItems, System.Array ClientHandles, System.Array Errors)
		{
			if (ASyncWriteComplete != null)
			{
				int[] a_Handles = (int[])Util.CreateZeroBasedArray(ClientHandles, typeof(int));
				int[] a_Errors = (int[])Util.CreateZeroBasedArray(Errors, typeof(int));
				ASyncWriteComplete(TransactionID, NumItems, a_Handles, a_Errors);
			}
		}

		public event ASyncCancelCompleteEventHandler ASyncCancelComplete;

		/// <summary>
		/// CancelID is a plain integer, so it is passed through without any array conversion.
		/// </summary>
		internal void RaiseOnASyncCancelComplete(int CancelID)
		{
			if(ASyncCancelComplete != null)
			{
				ASyncCancelComplete(CancelID);
			}
		}

		//---------------------------------------------------------------------//
		// OPCGroup internal events forwarder.                                 //
		//---------------------------------------------------------------------//
		private class OPCGroupEventMulticaster : DIOPCGroupEvent
		{
			/// <summary>
			/// Weak because the COM server keeps the sink alive while it is registered. A strong
			/// reference would keep the OPCGroup reachable, and the finalizer that calls Unadvise
			/// would never run.
			/// </summary>
			private System.WeakReference parent;

			internal OPCGroupEventMulticaster(OPCGroup parent)
			{
				this.parent = new System.WeakReference(parent);
			}
        
			/// <summary>
			/// The DispId values tie each method to the dispatch member the server invokes;
			/// renumbering them would route events to the wrong method.
			/// </summary>
			[DispId(1)] 
			public virtual void DataChange(int TransactionID, int NumItems, [MarshalAs(UnmanagedType.AsAny)] ref Array ClientHandles, [MarshalAs(UnmanagedType.AsAny)] ref Array ItemValues, [MarshalAs(UnmanagedType.AsAny)] ref Array Qualities, [MarshalAs(UnmanagedType.AsAny)] ref Array Timestamps)
			{
				// The catch swallows every exception, including ones thrown by subscribers'
				// handlers, so nothing propagates back into the server's callback.
				try
				{
					if (parent.IsAlive)
					{
						((OPCGroup)parent.Target).RaiseOnDataChange(TransactionID, NumItems, ClientHandles, ItemValues, Qualities, Timestamps);
					}
				}
				catch
				{
				}
			}

			[DispId(2)]
			public virtual void ASyncReadComplete([In] int TransactionID, [In] int NumItems, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ClientHandles, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ItemValues, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Qualities, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Timestamps, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Errors)
			{
				try
				{

					if (parent.IsAlive)
					{
						((OPCGroup)parent.Target).RaiseOnASyncReadComplete(TransactionID, NumItems, ClientHandles, ItemValues, Qualities, Timestamps, Errors);
					}
				}
				catch
				{
				}
			}

			[DispId(3)]
			public virtual void ASyncWriteComplete([In] int TransactionID, [In] int NumItems, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ClientHandles, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Errors)
			{
				try
				{
					if (parent.IsAlive)
					{
						((OPCGroup)parent.Target).RaiseOnASyncWriteComplete(TransactionID, NumItems, ClientHandles, Errors);
					}
				}
				catch
				{
				}
			}

			[DispId(4)]
			public virtual void ASyncCancelComplete([In] int CancelID)
			{
				try
				{
					if (parent.IsAlive)
					{
						((OPCGroup)parent.Target).RaiseOnASyncCancelComplete(CancelID);
					}
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Handlers receive the zero-based copies produced by the RaiseOn methods, not the arrays
		/// the server passed to the sink.
		/// </summary>
		public delegate void DataChangeEventHandler(int TransactionID, int NumItems, int[] ClientHandles, object[] ItemValues, int[] Qualities, DateTime[] TimeStamps);
		public delegate void ASyncReadCompleteEventHandler(int TransactionID, int NumItems, int[] ClientHandles, object[] ItemValues, int[] Qualities, DateTime[] TimeStamps, int[] Errors);
		public delegate void ASyncWriteCompleteEventHandler(int TransactionID, int NumItems, int[] ClientHandles, int[] Errors);
		public delegate void ASyncCancelCompleteEventHandler(int CancelID);
	}
}
