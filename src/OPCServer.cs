/*
 * Wraps a COM automation control as a Windows Forms ActiveX host and exposes its connection,
 * status, item-property, browsing and security members as .NET properties and methods. The
 * constructor hands the class id to AxHost. When AxHost later calls AttachInterfaces, the control
 * is cast to its three COM interfaces, and the wrapper is registered in a static table keyed by
 * the COM object. Each forwarding member checks that the control is attached, throwing
 * InvalidActiveXStateException if not, and converts arrays between zero-based .NET arrays and
 * one-based COM arrays. Shutdown notifications travel from the COM connection point into a private
 * sink class, then through RaiseOnServerShutDown to ServerShutDown subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#pragma warning disable 618

namespace DRASAREN.Interop {

// NOTE: static variables in this file:
//
// RCW2Wrapper
//

    [
    DefaultEvent("ServerShutDown"),
    DefaultProperty("OPCGroups"),
    AxHost.Clsid("{3EB564E4-5070-4adf-8D3B-8765463D97C2}"),
    ToolboxItem(true),
    DesignTimeVisible(true),
    ToolboxBitmap(typeof(DRASAREN.Interop.OPCServer))
    ]
    public class OPCServer : AxHost {
        /// <summary>
        /// Shared by every instance: AttachInterfaces adds the attached COM object as key with this
        /// wrapper as value, so code holding only the COM object can find its .NET wrapper.
        /// </summary>
        internal static System.Collections.Hashtable RCW2Wrapper = new System.Collections.Hashtable();
        /// <summary>
        /// Stays null until AttachInterfaces casts the control successfully; every null check below
        /// depends on it.
        /// </summary>
        private COMIOPCAutoServer ocx = null;
        /// <summary>
        /// Sink object created in CreateSink, kept as a field so the event receiver lives as long
        /// as this wrapper.
        /// </summary>
        private OPCServerEventMulticaster eventMulticaster = null;
        /// <summary>
        /// Connection-point handle returned when the sink is advised; DetachSink uses it to
        /// disconnect, and it stays null if CreateSink failed.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie = null;
        /// <summary>
        /// AxHost creates the control from this class id; ocx is filled in only later, when
        /// AttachInterfaces runs.
        /// </summary>
        public OPCServer() : base("3EB564E4-5070-4adf-8D3B-8765463D97C2")
        {}

        /// <summary>
        /// Signature of ServerShutDown handlers; Reason is the string the COM server passes with
        /// its shutdown event.
        /// </summary>
        public delegate void ServerShutDownEventHandler(string Reason);
    
        [
        DispId(100),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public bool EnableCOMTracing {
            // The cast to COMISDACAutoServerEx cannot fail here, because AttachInterfaces leaves
            // ocx null unless that cast already succeeded.
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("EnableCOMTracing", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ((COMISDACAutoServerEx)this.ocx).EnableCOMTracing;
            }
            set {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("EnableCOMTracing", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ((COMISDACAutoServerEx)this.ocx).EnableCOMTracing = value;
            }
        }

        [
        DispId(101)
        ]
        public void ConnectViaCLSID(string CLSID, string Node) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("ConnectViaCLSID", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ((COMISDACAutoServerEx)this.ocx).ConnectViaCLSID(CLSID, Node);
        }

        /// <summary>
        /// Passes Missing.Value so the COM call sees its optional Node argument as omitted rather
        /// than as a null string.
        /// </summary>
        public void ConnectViaCLSID(string CLSID) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("ConnectViaCLSID", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ((COMISDACAutoServerEx)this.ocx).ConnectViaCLSID(CLSID, System.Reflection.Missing.Value);
        }
        
        [
        DispId(200),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public bool SecPrivAvailable {
            // Reads through the security interface, which AttachInterfaces checked together with
            // the main interface.
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("SecPrivAvailable", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ((COMISDACSecurityPrivate)this.ocx).Available;
            }
        }

        [
        DispId(201)
        ]
        public bool Logon(string UserName, string Password) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("Logon", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Initialised to satisfy definite assignment; the real result comes back through the
            // COM out parameter.
            bool _retval = false;
            ((COMISDACSecurityPrivate)this.ocx).Logon(UserName, Password, out _retval);
            return _retval;
        }

        [
        DispId(202)
        ]
        public void Logoff() {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("Logoff", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ((COMISDACSecurityPrivate)this.ocx).Logoff();
        }
        
        [
        DispId(1610743808),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public System.DateTime StartTime {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("StartTime", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.StartTime;
            }
        }
        
        [
        DispId(1610743809),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public System.DateTime CurrentTime {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("CurrentTime", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.CurrentTime;
            }
        }
        
        [
        DispId(1610743810),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public System.DateTime LastUpdateTime {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("LastUpdateTime", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LastUpdateTime;
            }
        }
        
        [
        DispId(1610743811),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public short MajorVersion {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("MajorVersion", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MajorVersion;
            }
        }
        
        [
        DispId(1610743812),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public short MinorVersion {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("MinorVersion", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MinorVersion;
            }
        }
        
        [
        DispId(1610743813),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public short BuildNumber {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("BuildNumber", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BuildNumber;
            }
        }
        
        [
        DispId(1610743814),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public string VendorInfo {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("VendorInfo", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.VendorInfo;
            }
        }
        
        [
        DispId(1610743815),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public OPCServerState ServerState {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("ServerState", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Casts the raw numeric state straight to OPCServerState, so a value with no named
                // member still comes back as an enum value.
                return (OPCServerState)this.ocx.ServerState;
            }
        }
        
        [
        DispId(1610743816),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public string ServerName {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("ServerName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ServerName;
            }
        }
        
        [
        DispId(1610743817),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public string ServerNode {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("ServerNode", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ServerNode;
            }
        }
        
        [
        DispId(1610743818),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public string ClientName {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("ClientName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ClientName;
            }
            // The setter forwards directly with no validation; any rejection comes from the COM
            // side.
            set {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("ClientName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ClientName = value;
            }
        }
        
        [
        DispId(1610743820),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int LocaleID {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("LocaleID", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LocaleID;
            }
            set {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("LocaleID", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.LocaleID = value;
            }
        }

        [
        DispId(1610743822),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int Bandwidth {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("Bandwidth", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Bandwidth;
            }
        }

        [
        DispId(0),
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public OPCGroups OPCGroups {
            // Each read builds a new OPCGroups wrapper around the COM collection, so two reads
            // give two different .NET objects; a null collection is returned as null.
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("OPCGroups", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                COMIOPCGroups retObj = this.ocx.OPCGroups;
                return (retObj != null ? new OPCGroups(retObj) : null);
            }
        }
        
        [
        DispId(1610743824),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public string[] PublicGroupNames {
            get {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("PublicGroupNames", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Util.CreateZeroBasedArray copies the COM array into a zero-based string array
                // and replaces null elements with empty strings; for example a COM array with
                // bounds 1..3 becomes indices 0..2.
                try {
                     return (string[])Util.CreateZeroBasedArray((Array)this.ocx.PublicGroupNames, typeof(System.String));
                }
                catch (NotImplementedException) {
                    // A server that reports NotImplementedException is treated as having no public
                    // groups, so callers get an empty array rather than an exception.
                    return new string[0];
                }
            }
        }
        
        public event ServerShutDownEventHandler ServerShutDown {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // cannot lose a handler; Combine with a null field simply yields the new handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.serverShutDownHandler = (ServerShutDownEventHandler)System.Delegate.Combine(this.serverShutDownHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.serverShutDownHandler = (ServerShutDownEventHandler)System.Delegate.Remove(this.serverShutDownHandler, value);
            }
        }
        
        public void LookupItemIDs(string ItemID, int Count, int[] PropertyIDs, out string[] NewItemIDs, out int[] Errors) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("LookupItemIDs", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The COM method takes a one-based array, so a .NET int[]{5, 6} is copied into an
            // array indexed 1..2; a null PropertyIDs passes through as null, and Count is
            // forwarded without being checked against the array length.
            Array _PropertyIDs = Util.CreateOneBasedArray(PropertyIDs, typeof(int));
            Array _NewItemIDs;
            Array _Errors;
            this.ocx.LookupItemIDs(ItemID, Count, ref _PropertyIDs, out _NewItemIDs, out _Errors);
            // Both out arrays come back from COM with COM bounds and are copied into zero-based
            // arrays; null results stay null.
            Errors = (int[])Util.CreateZeroBasedArray(_Errors, typeof(System.Int32));
            NewItemIDs = (string[])Util.CreateZeroBasedArray(_NewItemIDs, typeof(System.String));
        }

        public void GetItemProperties(string ItemID, int Count, int[] PropertyIDs, out object[] PropertyValues, out int[] Errors) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("GetItemProperties", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Same one-based conversion as in LookupItemIDs, so PropertyIDs[0] is sent as element
            // 1.
            Array _PropertyIDs = Util.CreateOneBasedArray(PropertyIDs, typeof(int));
            Array _PropertyValues;
            Array _Errors;
            this.ocx.GetItemProperties(ItemID, Count, ref _PropertyIDs, out _PropertyValues, out _Errors);
            Errors = (int[])Util.CreateZeroBasedArray(_Errors, typeof(System.Int32));
            // Values are copied element by element into an object[], so each value keeps whatever
            // type COM marshalled it to.
            PropertyValues = (object[])Util.CreateZeroBasedArray(_PropertyValues, typeof(System.Object));
        }

        public void QueryAvailableProperties(string ItemID, out int Count, out int[] PropertyIDs, out string[] Descriptions, out short[] DataTypes) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("QueryAvailableProperties", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Initialised so the locals are assigned before the ref-less out call; Count is
            // written straight into the caller's out parameter.
            Array _PropertyIDs = null;
            Array _Descriptions = null;
            Array _DataTypes = null;
            this.ocx.QueryAvailableProperties(ItemID, out Count, out _PropertyIDs, out _Descriptions, out _DataTypes);
            PropertyIDs = (int[])Util.CreateZeroBasedArray(_PropertyIDs, typeof(System.Int32));
            Descriptions = (string[])Util.CreateZeroBasedArray(_Descriptions, typeof(System.String));
            // DataTypes arrive as 16-bit codes and are copied into a zero-based short[] without
            // any interpretation.
            DataTypes = (short[])Util.CreateZeroBasedArray(_DataTypes, typeof(System.Int16));
        }

        public int[] QueryAvailableLocaleIDs() {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("QueryAvailableLocaleIDs", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The COM result comes back as an object and is cast to Array before conversion, so a
            // non-array result fails the cast.
            return (int[])Util.CreateZeroBasedArray((Array)this.ocx.QueryAvailableLocaleIDs(), typeof(System.Int32));
        }

        public string GetErrorString(int ErrorCode) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("GetErrorString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetErrorString(ErrorCode);
        }

        public OPCBrowser CreateBrowser() {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("CreateBrowser", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            COMOPCBrowser retObj = this.ocx.CreateBrowser();
            // Wraps the COM browser in a new OPCBrowser each call; a null browser from the server
            // is returned as null.
            return (retObj != null ? new OPCBrowser(retObj) : null);
        }

        public void Disconnect() {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("Disconnect", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Disconnect();
        }

        public void Connect(string ProgID, string Node) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("Connect", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Connect(ProgID, Node);
        }

        public void Connect(string ProgID) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("Connect", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Missing.Value marks Node as an omitted optional argument, matching the one-argument
            // ConnectViaCLSID overload.
            this.ocx.Connect(ProgID, System.Reflection.Missing.Value);
        }

        public string[] GetOPCServers(string Node) {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("GetOPCServers", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return (string[])Util.CreateZeroBasedArray((Array)this.ocx.GetOPCServers(Node), typeof(System.String));
        }

        public string[] GetOPCServers() {
            if (this.ocx == null) {
                throw new AxHost.InvalidActiveXStateException("GetOPCServers", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Same as the overload above, but with the Node argument marked as omitted.
            return (string[])Util.CreateZeroBasedArray((Array)this.ocx.GetOPCServers(System.Reflection.Missing.Value), typeof(System.String));
        }

        /// <summary>
        /// AxHost calls this to hook up events. ConnectionPointCookie advises the multicaster on
        /// the DIOPCServerEvent connection point. Any exception is swallowed, so if advising fails
        /// ServerShutDown never fires and cookie stays null.
        /// </summary>
        protected override void CreateSink() {
            try {
                eventMulticaster = new OPCServerEventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(this.ocx, eventMulticaster, typeof(DIOPCServerEvent));
            }
            catch (Exception) {
            }
        }

        protected override void DetachSink() {
            try {
                // Any exception here is swallowed, including the one raised when CreateSink never
                // set a cookie.
                cookie.Disconnect();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// The two extra casts make sure up front that the control also exposes the extended and
        /// security interfaces. If any cast throws, ocx is reset to null and every forwarding
        /// member then throws InvalidActiveXStateException.
        /// </summary>
        protected override void AttachInterfaces() {
            try {
                ocx = (COMIOPCAutoServer)this.GetOcx();
                COMISDACAutoServerEx pCOMISDACAutoServerEx = (COMISDACAutoServerEx)ocx;
                COMISDACSecurityPrivate pCOMISDACSecurityPrivate = (COMISDACSecurityPrivate)ocx;
            }
            catch (System.InvalidCastException) {
                ocx = null;
            }
            // After a failed cast ocx is null, and Hashtable.Add would throw on a null key.
            if (ocx != null) {
                // Hashtable.Add throws ArgumentException if the same COM object is already a key,
                // for example if this method runs twice for one control.
                RCW2Wrapper.Add(ocx, this);
            }
        }

        /// <summary>
        /// Called by the sink when the COM server raises its shutdown event; the null check skips
        /// the call when nobody has subscribed.
        /// </summary>
        internal void RaiseOnServerShutDown(string reason) {
            if (serverShutDownHandler != null) {
                this.serverShutDownHandler(reason);
            }
        }

        /// <summary>
        /// Backing delegate for ServerShutDown, changed only through the synchronized add and
        /// remove accessors.
        /// </summary>
        private ServerShutDownEventHandler serverShutDownHandler = null;

        /// <summary>
        /// Receives COM events on the DIOPCServerEvent connection point and forwards them to the
        /// owning wrapper, so COM never holds a direct reference to the wrapper's handler list.
        /// </summary>
        private class OPCServerEventMulticaster : DIOPCServerEvent   {
            private OPCServer parent;
            public OPCServerEventMulticaster(OPCServer parent) {
                this.parent = parent;
            }
    
            [
            DispId(1)
            ]
            public virtual void ServerShutDown([MarshalAs(UnmanagedType.BStr)]string reason) {
                // Runs on whatever thread COM delivers the event on, and subscribers are invoked
                // on that same thread.
                this.parent.RaiseOnServerShutDown(reason);
            }
        }
    }
}
