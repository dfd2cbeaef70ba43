/*
 * Declares the COM interfaces used to drive a data-access automation server: the server object,
 * its group collection, single groups, item collections, single items and the address-space
 * browser. Two extension interfaces and three dispatch event interfaces complete the set. Calls
 * run from the server through OPCGroups to a group, then through OPCItems to an item, each getter
 * handing back the next interface; browsing branches off the server via CreateBrowser. Bulk calls
 * send SAFEARRAYs whose elements pair up by index under a NumItems count, and results return in
 * the same shape. Three public enums name integer codes that some members return or take.
 */
namespace DRASAREN.Interop
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Windows.Forms;
    
    /// <summary>
    /// Dual COM view of the server's group collection. The Guid, dual interface type and member
    /// order must match the registered type library, because early-bound calls go through the
    /// vtable in declaration order; reordering or inserting members silently calls the wrong slot.
    /// </summary>
    [ComImport, Guid("28E68F95-8D75-11d1-8DC3-3C302A000000"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    internal interface COMIOPCGroups : IEnumerable
    {
        /// <summary>
        /// Every member carries InternalCall with Runtime code type, so no managed body exists and
        /// each call goes straight to the COM object.
        /// </summary>
        COMIOPCAutoServer Parent { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// This and the next four properties are defaults that groups created afterwards through
        /// Add start with; each is read-write.
        /// </summary>
        bool DefaultGroupIsActive { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// A rate in milliseconds, like the UpdateRate that Program sets on its own group.
        /// </summary>
        int DefaultGroupUpdateRate { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// A float deadband, the collection-wide counterpart of a group's DeadBand.
        /// </summary>
        float DefaultGroupDeadband { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// Default locale and time bias, mirrored per group by LocaleID and TimeBias.
        /// </summary>
        int DefaultGroupLocaleID { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        int DefaultGroupTimeBias { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// Count and the indexer keep the standard collection DispIds 1 and 0, which late-bound
        /// callers resolve by number rather than by name.
        /// </summary>
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// The restricted DispId -4 is the standard new-enum slot; the custom marshaler wraps the
        /// server's IEnumVARIANT as an IEnumerator, which is what lets foreach work over the
        /// groups. Changing the DispId or the marshaler string breaks enumeration.
        /// </summary>
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler,CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 makes this the default member, so late-bound callers reach it as collection(x).
        /// The specifier is passed as a VARIANT, so either an index or a name can be given.
        /// </summary>
        [DispId(0)]
        COMIOPCGroup this[[In, MarshalAs(UnmanagedType.Struct)] object ItemSpecifier] { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Name is optional; when omitted, the server picks the group name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)]
        COMIOPCGroup Add([In, Optional, MarshalAs(UnmanagedType.Struct)] object Name);
        /// <summary>
        /// Takes the same index-or-name VARIANT as the indexer and returns the same group
        /// interface, in method form.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)]
        COMIOPCGroup GetOPCGroup([In, MarshalAs(UnmanagedType.Struct)] object ItemSpecifier);
        /// <summary>
        /// Removes every group in this collection in one call, with no specifier.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void RemoveAll();
        /// <summary>
        /// ItemSpecifier crosses as a VARIANT, like the indexer's argument, so the caller decides
        /// which kind of key to pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void Remove([In, MarshalAs(UnmanagedType.Struct)] object ItemSpecifier);
        /// <summary>
        /// Unlike the other lookups, the name is a plain BSTR, so only a name, never an index, can
        /// select the public group.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)]
        COMIOPCGroup ConnectPublicGroup([In, MarshalAs(UnmanagedType.BStr)] string Name);
        /// <summary>
        /// Takes a VARIANT specifier, not the BSTR that ConnectPublicGroup uses, so the two calls
        /// are not symmetric in their arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void RemovePublicGroup([In, MarshalAs(UnmanagedType.Struct)] object ItemSpecifier);
    }

    /// <summary>
    /// A single group of data points. The member order is the vtable order of the registered
    /// interface and must not change.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), Guid("28E68F96-8D75-11d1-8DC3-3C302A000000")]
    internal interface COMIOPCGroup
    {
        /// <summary>
        /// Leads back to the server interface, so the server can be reached from any group without
        /// keeping a separate reference.
        /// </summary>
        COMIOPCAutoServer Parent { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Name can be renamed after creation; the string crosses as a BSTR in both directions.
        /// </summary>
        string Name { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [param: MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Read-only, unlike Name and the activity flags around it.
        /// </summary>
        bool IsPublic { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        bool IsActive { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// Program sets this to true only after attaching its DataChange handler and then waits for
        /// the first callback, so setting it is what starts DataChange delivery for the group.
        /// </summary>
        bool IsSubscribed { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// ClientHandle is chosen by the client and can be changed, while ServerHandle below is
        /// assigned by the server and has no setter.
        /// </summary>
        int ClientHandle { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        int ServerHandle { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// LocaleID and TimeBias start from the collection's DefaultGroup values and can be changed
        /// per group.
        /// </summary>
        int LocaleID { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        int TimeBias { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        float DeadBand { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// Program sets 100 on a freshly added group before adding any items.
        /// </summary>
        int UpdateRate { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// DispId 0 makes the item collection the default member of a group for late-bound callers.
        /// </summary>
        [DispId(0)]
        COMOPCItems OPCItems { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Values, Errors, Qualities and TimeStamps come back as SAFEARRAYs that line up, element
        /// by element, with the NumItems handles in ServerHandles. Qualities and TimeStamps are
        /// optional VARIANT out-slots and are only filled when a caller passes them. ServerHandles
        /// is passed by ref because the marshaler requires a SAFEARRAY reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void SyncRead([In] short Source, [In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ServerHandles, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] out Array Values, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors, [MarshalAs(UnmanagedType.Struct), Optional] ref object Qualities, [MarshalAs(UnmanagedType.Struct), Optional] ref object TimeStamps);
        /// <summary>
        /// Values must hold one VARIANT for each of the NumItems handles in ServerHandles, in the
        /// same order. Errors returns one VT_I4 code per item, so a failed item can be told apart
        /// from the call itself failing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void SyncWrite([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ServerHandles, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] ref Array Values, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors);
        /// <summary>
        /// The values do not arrive in this call. TransactionID is echoed back in the completion so
        /// the reply can be matched to its request. CancelID is what ASyncCancel takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ASyncRead([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ServerHandles, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors, [In] int TransactionID, out int CancelID);
        /// <summary>
        /// Same pairing rules as SyncWrite. Errors covers only the requests the server rejects when
        /// the call is made; the outcome of the write itself arrives later, keyed by TransactionID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ASyncWrite([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ServerHandles, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] ref Array Values, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors, [In] int TransactionID, out int CancelID);
        /// <summary>
        /// Refreshes every item in the group without any handles being passed. Source has the same
        /// meaning as in SyncRead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ASyncRefresh([In] short Source, [In] int TransactionID, out int CancelID);
        /// <summary>
        /// Takes the CancelID returned by one of the asynchronous calls above, not the
        /// TransactionID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ASyncCancel([In] int CancelID);
    }

    /// <summary>
    /// Automation view of a connected data-access server. Most properties are read-only status
    /// values; LocaleID and ClientName can be set.
    /// </summary>
    [ComImport, Guid("28E68F92-8D75-11d1-8DC3-3C302A000000"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    internal interface COMIOPCAutoServer
    {
        /// <summary>
        /// The three server times arrive already marshaled as DateTime values.
        /// </summary>
        DateTime StartTime { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        DateTime CurrentTime { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        DateTime LastUpdateTime { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// Major, minor and build parts come back as separate 16-bit integers.
        /// </summary>
        short MajorVersion { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        short MinorVersion { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        short BuildNumber { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// Program prints this right after Connect, together with ServerName and ServerState.
        /// </summary>
        string VendorInfo { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// A plain int whose values line up with OPCServerState: 1 is OPCRunning and 6 is
        /// OPCDisconnected.
        /// </summary>
        int ServerState { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        string ServerName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string ServerNode { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string ClientName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [param: MarshalAs(UnmanagedType.BStr)] set; }
        int LocaleID { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// Read-only integer with no setter.
        /// </summary>
        int Bandwidth { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// Entry point to the group collection; Program calls Add on it through its wrapper to
        /// create the group "Robot".
        /// </summary>
        COMIOPCGroups OPCGroups { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Returned as a VARIANT, so callers must unpack the array themselves.
        /// </summary>
        object PublicGroupNames { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// Node is optional, and the result is a VARIANT whose array the caller unpacks, as Program
        /// does before joining the names.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Struct)]
        object GetOPCServers([In, MarshalAs(UnmanagedType.Struct), Optional] object Node);
        /// <summary>
        /// ProgID names the server, as "Robot.Simulation.1" does in Program; Connect comes before
        /// any group or browser use in that flow.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void Connect([In, MarshalAs(UnmanagedType.BStr)] string ProgID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Node);
        /// <summary>
        /// Program calls this last, after its final group call, and then prints the state again.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void Disconnect();
        /// <summary>
        /// Returns the browser interface that Program uses to gather its list of leaf item IDs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)]
        COMOPCBrowser CreateBrowser();
        /// <summary>
        /// Turns a numeric code, such as one entry of an Errors array, into text supplied by the
        /// server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrorString([In] int ErrorCode);
        /// <summary>
        /// A VARIANT-wrapped array, like PublicGroupNames, that the caller must unpack.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Struct)]
        object QueryAvailableLocaleIDs();
        /// <summary>
        /// Count reports how many entries the three out arrays hold; entry i of PropertyIDs,
        /// Descriptions and DataTypes describes the same property.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void QueryAvailableProperties([In, MarshalAs(UnmanagedType.BStr)] string ItemID, out int Count, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array PropertyIDs, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out Array Descriptions, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] out Array DataTypes);
        /// <summary>
        /// Count IDs are read from PropertyIDs; PropertyValues and Errors line up with them element
        /// by element, so one bad ID fails only its own slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void GetItemProperties([In, MarshalAs(UnmanagedType.BStr)] string ItemID, [In] int Count, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array PropertyIDs, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] out Array PropertyValues, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors);
        /// <summary>
        /// Same shape as GetItemProperties, but yields an item ID per requested property instead of
        /// a value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void LookupItemIDs([In, MarshalAs(UnmanagedType.BStr)] string ItemID, [In] int Count, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array PropertyIDs, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out Array NewItemIDs, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors);
    }

    /// <summary>
    /// Extension interface with its own Guid, reached by casting the same server object. Its
    /// explicit DispIds, 100 and 0x65 (101), must match what the server exposes.
    /// </summary>
    [Guid("42F8794C-01E9-4f54-BACA-9F816DD7A828"), ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface COMISDACAutoServerEx
    {
        [DispId(100)]
        bool EnableCOMTracing { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// Same as Connect, except that the server is named by a CLSID string rather than a ProgID,
        /// so no ProgID lookup is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity, DispId(0x65)]
        void ConnectViaCLSID([In, MarshalAs(UnmanagedType.BStr)] string CLSID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object node);
    }

    /// <summary>
    /// Current state of a data-access server, as returned by ServerState.
    /// </summary>
    public enum OPCServerState
    {
        /// <summary>
        /// Numbering starts at 1, so each later member counts up by one: OPCFailed is 2,
        /// OPCNoconfig 3, OPCSuspended 4 and OPCTest 5.
        /// </summary>
        OPCRunning = 1,
        OPCFailed,
        OPCNoconfig,
        OPCSuspended,
        OPCTest,
        /// <summary>
        /// Pinned to 6 explicitly, the same value implicit counting gives, so it keeps 6 even if
        /// members above change.
        /// </summary>
        OPCDisconnected = 6
    }

    /// <summary>
    /// Where a read takes its values from: the server's cache or the device itself.
    /// </summary>
    public enum OPCDataSource
    {
        /// <summary>
        /// Values 1 and 2 are what the short Source of SyncRead, ASyncRefresh and Read takes;
        /// Program reads with OPCDevice.
        /// </summary>
        OPCCache = 1,
        OPCDevice = 2
    }

    /// <summary>
    /// How the server's address space is organized, as returned by the browser.
    /// </summary>
    public enum OPCNamespaceTypes
    {
        /// <summary>
        /// Matches the integer the browser's Organization property returns, 1 for hierarchical and
        /// 2 for flat.
        /// </summary>
        OPCHierarchical = 1,
        OPCFlat = 2
    }

    /// <summary>
    /// The item collection of a group. The member order is the vtable order of the registered
    /// interface and must not change.
    /// </summary>
    [ComImport, Guid("28E68F98-8D75-11d1-8DC3-3C302A000000"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    internal interface COMOPCItems : IEnumerable
    {
        /// <summary>
        /// Leads back to the owning group interface.
        /// </summary>
        COMIOPCGroup Parent { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Read-write defaults that AddItem and AddItems fall back on when a call gives no data
        /// type, access path or active state of its own.
        /// </summary>
        short DefaultRequestedDataType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        string DefaultAccessPath { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [param: MarshalAs(UnmanagedType.BStr)] set; }
        bool DefaultIsActive { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// Count and the indexer use DispIds 1 and 0, as in the group collection.
        /// </summary>
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// Same new-enum DispId and custom marshaler as the group collection, so the same rules for
        /// changing them apply.
        /// </summary>
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler,CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// Default member of the item collection, keyed by a VARIANT specifier like the group
        /// indexer.
        /// </summary>
        [DispId(0)]
        COMOPCItem this[[In, MarshalAs(UnmanagedType.Struct)] object ItemSpecifier] { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Looks an item up by its server handle, the value AddItem or AddItems hands back, not by
        /// its item ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)]
        COMOPCItem GetOPCItem([In] int ServerHandle);
        /// <summary>
        /// Single-item form that returns the item interface directly instead of filling handle and
        /// error arrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)]
        COMOPCItem AddItem([In, MarshalAs(UnmanagedType.BStr)] string ItemID, [In] int ClientHandle);
        /// <summary>
        /// ServerHandles and Errors come back one per requested ID in the same order, which is why
        /// Program can find a handle by the ID's position in its list; RequestedDataTypes and
        /// AccessPaths are optional.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void AddItems([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] ref Array ItemIDs, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ClientHandles, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array ServerHandles, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RequestedDataTypes, [In, Optional, MarshalAs(UnmanagedType.Struct)] object AccessPaths);
        /// <summary>
        /// Items are removed by server handle, and Errors holds one result per handle passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void Remove([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ServerHandles, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors);
        /// <summary>
        /// Takes the same inputs as AddItems but returns only Errors and no handles, so it checks
        /// IDs without adding them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void Validate([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] ref Array ItemIDs, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RequestedDataTypes, [In, Optional, MarshalAs(UnmanagedType.Struct)] object AccessPaths);
        /// <summary>
        /// The single ActiveState flag applies to every handle passed, with one Errors entry per
        /// handle.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void SetActive([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ServerHandles, [In] bool ActiveState, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors);
        /// <summary>
        /// Client handles are what DataChange reports back; Program's handler uses them as indexes
        /// into its ID list, so changing them here changes that mapping.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void SetClientHandles([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ServerHandles, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ClientHandles, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors);
        /// <summary>
        /// The requested types travel as a VT_I4 array, although an item's own RequestedDataType is
        /// a short.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void SetDataTypes([In] int NumItems, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array ServerHandles, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref Array RequestedDataTypes, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] out Array Errors);
    }

    /// <summary>
    /// One item of a group. Value, Quality and TimeStamp are what the client last received.
    /// </summary>
    [ComImport, Guid("28E68F99-8D75-11d1-8DC3-3C302A000000"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    internal interface COMOPCItem
    {
        /// <summary>
        /// Leads back to the group that holds this item.
        /// </summary>
        COMIOPCGroup Parent { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// ClientHandle can be changed here for one item, while ServerHandle below is read-only.
        /// </summary>
        int ClientHandle { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        int ServerHandle { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        string AccessPath { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Read-only, like AccessPath and ItemID, which are fixed once the item exists.
        /// </summary>
        int AccessRights { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        string ItemID { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; }
        bool IsActive { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// RequestedDataType is settable, while CanonicalDataType below is read-only.
        /// </summary>
        short RequestedDataType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// DispId 0 makes Value the default member, so late-bound code that reads the item itself
        /// gets its value.
        /// </summary>
        [DispId(0)]
        object Value { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// Quality is a plain int, the same kind of value Program prints from a DataChange's
        /// Qualities.
        /// </summary>
        int Quality { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        DateTime TimeStamp { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        short CanonicalDataType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        short EUType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// EUInfo is a VARIANT whose content goes with the short EUType above.
        /// </summary>
        object EUInfo { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// Value, Quality and TimeStamp are optional VARIANT out-slots, filled only when passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void Read([In] short Source, [MarshalAs(UnmanagedType.Struct), Optional] ref object Value, [MarshalAs(UnmanagedType.Struct), Optional] ref object Quality, [MarshalAs(UnmanagedType.Struct), Optional] ref object TimeStamp);
        /// <summary>
        /// Takes one VARIANT and returns no Errors array, unlike SyncWrite, so failure can only
        /// come back through the call itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void Write([In, MarshalAs(UnmanagedType.Struct)] object Value);
    }

    /// <summary>
    /// Browses the server's address space. ShowBranches and ShowLeafs fill the list that Count,
    /// the indexer and the enumerator walk.
    /// </summary>
    [ComImport, Guid("28E68F94-8D75-11d1-8DC3-3C302A000000"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    internal interface COMOPCBrowser : IEnumerable
    {
        /// <summary>
        /// Returns an int matching OPCNamespaceTypes, which tells whether the Move calls have
        /// branches to walk.
        /// </summary>
        int Organization { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// Filter, DataType and AccessRights are read-write settings kept on the browser between
        /// calls.
        /// </summary>
        string Filter { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [param: MarshalAs(UnmanagedType.BStr)] set; }
        short DataType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        int AccessRights { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] set; }
        /// <summary>
        /// Read-only; it follows the MoveUp, MoveToRoot, MoveDown and MoveTo calls below.
        /// </summary>
        string CurrentPosition { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Count uses DispId 1, like the collections, and counts the list the last Show call
        /// filled.
        /// </summary>
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// Unlike the collections, the indexer returns a BSTR name rather than an interface.
        /// </summary>
        [DispId(0)]
        string this[[In, MarshalAs(UnmanagedType.Struct)] object ItemSpecifier] { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Walks the same list that Count counts; Program's foreach over its browser yields leaf
        /// strings this way.
        /// </summary>
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler,CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ShowBranches();
        /// <summary>
        /// Flat is optional; Program passes true so that every leaf is listed at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ShowLeafs([In, Optional, MarshalAs(UnmanagedType.Struct)] object Flat);
        /// <summary>
        /// MoveUp and MoveToRoot take no arguments; MoveDown takes one branch name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void MoveUp();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void MoveToRoot();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void MoveDown([In, MarshalAs(UnmanagedType.BStr)] string Branch);
        /// <summary>
        /// Takes a SAFEARRAY of branch names, so a whole path is applied in one call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void MoveTo([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] ref Array Branches);
        /// <summary>
        /// Turns a leaf name from the list into the item ID that AddItem or AddItems expects.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.BStr)]
        string GetItemID([In, MarshalAs(UnmanagedType.BStr)] string Leaf);
        /// <summary>
        /// Returns a VARIANT-wrapped array for one item ID, to be unpacked by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] [return: MarshalAs(UnmanagedType.Struct)]
        object GetAccessPaths([In, MarshalAs(UnmanagedType.BStr)] string ItemID);
    }

    /// <summary>
    /// Private security interface, reached by casting the same server object. Its DispIds match
    /// those of OPCServer's security members.
    /// </summary>
    [ComImport, Guid("88cbb69e-f359-49c5-b5d0-6da5ace4b475"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    internal interface COMISDACSecurityPrivate
    {
        /// <summary>
        /// DispIds 200, 201 and 202 give the fixed numbers for Available, Logon and Logoff.
        /// </summary>
        [DispId(200)]
        bool Available { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity] get; }
        /// <summary>
        /// The outcome comes back in the Result out-flag, so a rejected logon reads as false rather
        /// than as a failed call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity, DispId(201)]
        void Logon([In, MarshalAs(UnmanagedType.BStr)] string UserName, [In, MarshalAs(UnmanagedType.BStr)] string Password, out bool Result);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity, DispId(202)]
        void Logoff();
    }

    /// <summary>
    /// Events of the server object. OPCServer's sink implements it and the server calls it by
    /// DispId.
    /// </summary>
    [ComImport, Guid("28E68F93-8D75-11d1-8DC3-3C302A000000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    internal interface DIOPCServerEvent
    {
        /// <summary>
        /// Reason arrives as a BSTR with the server's shutdown notice.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ServerShutDown([MarshalAs(UnmanagedType.BStr)] string Reason);
    }

    /// <summary>
    /// Events of the group collection; the arrays are one-based.
    /// </summary>
    [ComImport, Guid("28E68F9D-8D75-11d1-8DC3-3C302A000000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    internal interface DIOPCGroupsEvent
    {
        /// <summary>
        /// GroupHandle says which group the values belong to; otherwise the arrays follow
        /// DataChange.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void GlobalDataChange([In] int TransactionID, [In] int GroupHandle, [In] int NumItems, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ClientHandles, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ItemValues, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Qualities, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Timestamps);
    }

    /// <summary>
    /// Events of one group; the arrays are one-based.
    /// </summary>
    [ComImport, Guid("28E68F97-8D75-11d1-8DC3-3C302A000000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    internal interface DIOPCGroupEvent
    {
        /// <summary>
        /// NumItems counts the entries of the four arrays, which line up by index; Program's
        /// handler maps each ClientHandles entry back to an item ID.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void DataChange(int TransactionID, int NumItems, [MarshalAs(UnmanagedType.AsAny)] ref Array ClientHandles, [MarshalAs(UnmanagedType.AsAny)] ref Array ItemValues, [MarshalAs(UnmanagedType.AsAny)] ref Array Qualities, [MarshalAs(UnmanagedType.AsAny)] ref Array Timestamps);
        /// <summary>
        /// Answers an ASyncRead, matched by TransactionID, and adds an Errors array with one code
        /// per item.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ASyncReadComplete([In] int TransactionID, [In] int NumItems, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ClientHandles, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ItemValues, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Qualities, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Timestamps, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Errors);
        /// <summary>
        /// Carries only ClientHandles and Errors, no values, matched to an ASyncWrite by
        /// TransactionID.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ASyncWriteComplete([In] int TransactionID, [In] int NumItems, [In, MarshalAs(UnmanagedType.AsAny)] ref Array ClientHandles, [In, MarshalAs(UnmanagedType.AsAny)] ref Array Errors);
        /// <summary>
        /// Reports the CancelID that was passed to ASyncCancel, not a TransactionID.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        void ASyncCancelComplete([In] int CancelID);
    }
}
