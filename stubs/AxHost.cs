// Stand-in for WinForms' ActiveX host (System.Windows.Forms.AxHost): Mono's AxHost creates no
// control and there is no COM here. On CreateHandle it creates the class whose [Guid] is the
// control's CLSID, among the loaded assemblies, as COM would, and hands it to the control.
// Compiled only beside src/, by the tests and the example; it wins over Mono's AxHost (CS0436).
namespace System.Windows.Forms
{
	using System;
	using System.Linq;
	using System.Runtime.InteropServices;
	using DRASAREN.Interop.Stubs;

	public abstract class AxHost : Control
	{
		private readonly Guid clsid;
		private object ocx;

		protected AxHost(string clsid)
		{
			this.clsid = new Guid(clsid);
		}

		public object GetOcx()
		{
			return ocx;
		}

		protected virtual void AttachInterfaces()
		{
		}

		protected virtual void CreateSink()
		{
		}

		protected virtual void DetachSink()
		{
		}

		protected override void CreateHandle()
		{
			if (ocx == null)
			{
				ocx = Activator.CreateInstance(ComRegistry.Classes().First(t => t.GUID == clsid), true);
				AttachInterfaces();
				CreateSink();
			}
			base.CreateHandle();
		}

		protected override void Dispose(bool disposing)
		{
			DetachSink();
			base.Dispose(disposing);
		}

		[AttributeUsage(AttributeTargets.Class)]
		public sealed class ClsidAttribute : Attribute
		{
			public ClsidAttribute(string clsid)
			{
			}
		}

		public enum ActiveXInvokeKind
		{
			MethodInvoke,
			PropertyGet,
			PropertySet
		}

		public class InvalidActiveXStateException : Exception
		{
			public InvalidActiveXStateException(string name, ActiveXInvokeKind kind)
				: base("The ActiveX control must be created before " + name + " (" + kind + ") is used.")
			{
			}
		}

		/// <summary>
		/// Advises a sink on the source's connection point for the event interface, and unadvises
		/// it on Disconnect.
		/// </summary>
		public class ConnectionPointCookie
		{
			private UCOMIConnectionPoint connectionPoint;
			private int cookie;

			public ConnectionPointCookie(object source, object sink, Type eventInterface)
			{
				Guid g = eventInterface.GUID;
				((UCOMIConnectionPointContainer)source).FindConnectionPoint(ref g, out connectionPoint);
				connectionPoint.Advise(sink, out cookie);
			}

			public void Disconnect()
			{
				connectionPoint.Unadvise(cookie);
			}
		}
	}
}
