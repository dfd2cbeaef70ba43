// Stand-in for a COM connection point: there is no COM here. It keeps the advised sinks of one
// event interface and calls them when the stand-in server raises an event. Compiled only beside
// src/.
namespace DRASAREN.Interop.Stubs
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	internal class ConnectionPoint : UCOMIConnectionPoint
	{
		private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);
		private readonly Guid eventInterface;
		private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
		private int lastCookie;

		public ConnectionPoint(Type eventInterface)
		{
			this.eventInterface = eventInterface.GUID;
		}

		/// <summary>
		/// What a container's FindConnectionPoint gives for the interface asked for.
		/// </summary>
		public UCOMIConnectionPoint Find(Guid riid)
		{
			if (riid != eventInterface)
			{
				throw new COMException("No connection point for this interface.", CONNECT_E_NOCONNECTION);
			}
			return this;
		}

		/// <summary>
		/// Calls every sink. Sinks may be unadvised meanwhile, from a wrapper's finalizer thread,
		/// so the call goes over a copy.
		/// </summary>
		public void Raise<T>(Action<T> call)
		{
			List<object> copy;
			lock (sinks)
			{
				copy = new List<object>(sinks.Values);
			}
			foreach (T sink in copy)
			{
				call(sink);
			}
		}

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			lock (sinks)
			{
				pdwCookie = ++lastCookie;
				sinks.Add(pdwCookie, pUnkSink);
			}
		}

		public void Unadvise(int dwCookie)
		{
			lock (sinks)
			{
				if (!sinks.Remove(dwCookie))
				{
					throw new COMException("The cookie is not advised.", CONNECT_E_NOCONNECTION);
				}
			}
		}

		public void GetConnectionInterface(out Guid pIID)
		{
			throw new NotImplementedException();
		}

		public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC)
		{
			throw new NotImplementedException();
		}

		public void EnumConnections(out UCOMIEnumConnections ppEnum)
		{
			throw new NotImplementedException();
		}
	}
}
