/*
 * Runs the load and unload bookkeeping of a C++ module on the managed runtime, and adds small
 * helpers that work on native memory. Loading goes through InitializeLanguageSupport, which stores
 * a failure message in a GCHandle-backed gcroot, counts the domain in DomainCount and calls
 * InitializeModuleParts. If that fails, CleanupLanguageSupport takes the count back and runs the
 * exit callbacks. DomainUnload, registered by InitializeUninitializer, runs the app-domain exit
 * callbacks once and tears down the default domain when the last holder leaves. A lazily created
 * lock object, counted by LockUserCount, guards the setup of the exit lists. The remaining methods
 * reach into native structures by fixed byte offsets, such as vectors stored as begin, end and
 * capacity-end words at offsets 12, 16 and 20.
 */
using System;
using System.Threading;

internal partial class Module1
{
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		int hasDllMainReason;
		// A reason equal to 4294967295 (uint.MaxValue) counts as unset. The result is true when
		// the DllMain reason is unset, or when the vcclrit reason is set. Otherwise it is true
		// only if the DllMain reason is neither 0 nor 1. For example, DllMain reason 1 with
		// vcclrit unset gives false, and reason 2 gives true.
		if (Module1.__native_dllmain_reason == 4294967295u)
		{
			hasDllMainReason = 0;
		}
		else
		{
			hasDllMainReason = 1;
		}
		bool result;
		if ((byte)hasDllMainReason == 0)
		{
			result = true;
		}
		else
		{
			int hasVcclritReason;
			if (Module1.__native_vcclrit_reason == 4294967295u)
			{
				hasVcclritReason = 0;
			}
			else
			{
				hasVcclritReason = 1;
			}
			if ((byte)hasVcclritReason != 0)
			{
				result = true;
			}
			else
			{
				int isOtherReason;
				if ((byte)((Module1.__native_dllmain_reason == 1u) ? 1 : 0) == 0 && (byte)((Module1.__native_dllmain_reason == 0u) ? 1 : 0) == 0)
				{
					isOtherReason = 1;
				}
				else
				{
					isOtherReason = 0;
				}
				result = ((byte)isOtherReason != 0);
			}
		}
		return result;
	}

	/// <summary>
	/// Ignores cookie and returns 0 whatever it points to.
	/// </summary>
	internal unsafe static int DoNothing(void* cookie)
	{
		GC.KeepAlive(2147483647);
		return 0;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		int needsInit;
		// && binds tighter than ||, so this is (HasPerProcess and not
		// DefaultDomainInitializedPerProcess) or (HasNative and not DefaultDomainInitializedNative
		// and the startup state is uninitialized).
		if (Module1.HasPerProcess() && !Module1.DefaultDomainInitializedPerProcess || Module1.HasNative() && !Module1.DefaultDomainInitializedNative && Module1.__native_startup_state == __enative_startup_state.__uninitialized)
		{
			needsInit = 1;
		}
		else
		{
			needsInit = 0;
		}
		// This is true if either clause of the condition above holds, and false otherwise.
		return (byte)needsInit != 0;
	}

	/// <summary>
	/// These Reset methods put the shared start-up fields back to their starting values: counters
	/// to 0, IsDefaultDomain to false and each progress state to Pending.
	/// </summary>
	internal static void ResetInitialized()
	{
		Module1.Initialized = 0;
	}

	internal static void ResetUninitialized()
	{
		Module1.Uninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		Module1.IsDefaultDomain = false;
	}

	internal static void ResetInitializedDefaultAppDomain()
	{
		Module1.InitializedDefaultAppDomain = CrtImplementationDetails.Progress.State.Pending;
	}

	internal static void ResetInitializedNative()
	{
		Module1.InitializedNative = CrtImplementationDetails.Progress.State.Pending;
	}

	internal static void ResetInitializedPerProcess()
	{
		Module1.InitializedPerProcess = CrtImplementationDetails.Progress.State.Pending;
	}

	internal static void ResetInitializedPerAppDomain()
	{
		Module1.InitializedPerAppDomain = CrtImplementationDetails.Progress.State.Pending;
	}

	internal unsafe static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* support)
	{
		// Sets the text that GetGcroot reads back if the step below fails.
		Module1.AssignGcroot((gcroot*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		// If InitializeDefaultDomain throws, InitializeLanguageSupport reports the message
		// assigned just above, because GetGcroot returns whatever text was stored last.
		Module1.InitializeDefaultDomain();
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* support)
	{
		Module1.AssignGcroot((gcroot*)support, "The C++ module failed to load during registration for the unload events.\n");
		// The message is replaced before registration, so a failure here is reported with the
		// unload-event text rather than the earlier text.
		Module1.RegisterModuleUninitializer(new System.EventHandler(Module1.DomainUnload));
	}

	internal static void UninitializeAppDomain()
	{
		// This is the same callback that DomainUnload runs. CleanupLanguageSupport reaches it
		// through this wrapper on the failure path.
		Module1._app_exit_callback();
	}

	internal unsafe static int _UninitializeDefaultDomain(void* cookie)
	{
		// The exit callbacks run before the flags are cleared. _cexit runs and the startup state is
		// reset only when DefaultDomainInitializedNativeFromCCTOR was set, so a later start sees a
		// clean state.
		Module1._exit_callback();
		Module1.DefaultDomainInitializedPerProcess = false;
		if (Module1.DefaultDomainInitializedNativeFromCCTOR)
		{
			Module1._cexit();
			Module1.__native_startup_state = __enative_startup_state.__uninitialized;
			Module1.DefaultDomainInitializedNativeFromCCTOR = false;
		}
		Module1.DefaultDomainInitializedNative = false;
		// The cookie is not read, and the result is always 0.
		return 0;
	}

	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Runtime.ConstrainedExecution.PrePrepareMethod]
	internal static void DomainUnload(object source, System.EventArgs arguments)
	{
		// Interlocked.Exchange on Uninitialized lets only the first caller run this block, and only
		// once Initialized is nonzero. Any later unload or exit event does nothing.
		if (Module1.Initialized != 0 && Interlocked.Exchange(ref Module1.Uninitialized, 1) == 0)
		{
			// Whether DomainCount reached zero is captured before the exit callback runs.
			// UninitializeDefaultDomain runs only for the last holder, after the callbacks.
			bool flag = Interlocked.Decrement(ref Module1.DomainCount) == 0;
			Module1._app_exit_callback();
			if (flag)
			{
				Module1.UninitializeDefaultDomain();
			}
		}
	}

	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void CleanupLanguageSupport(CrtImplementationDetails.LanguageSupport* support, System.Exception innerException)
	{
		try
		{
			// This is the same decrement as in DomainUnload, on the failure path. Any exception
			// thrown during this cleanup goes to ThrowNestedModuleLoadException together with the
			// original innerException, so neither error is lost.
			bool flag = Interlocked.Decrement(ref Module1.DomainCount) == 0;
			Module1.UninitializeAppDomain();
			if (flag)
			{
				Module1.UninitializeDefaultDomain();
			}
		}
		catch (System.Exception ex)
		{
			Module1.ThrowNestedModuleLoadException(innerException, ex);
		}
		catch
		{
			// A thrown object that is not a System.Exception leaves no cleanup exception to pass
			// on, so null goes with the original one.
			Module1.ThrowNestedModuleLoadException(innerException, null);
		}
	}

	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void InitializeLanguageSupport(CrtImplementationDetails.LanguageSupport* support)
	{
		bool flag = false;
		System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// This message is stored before InitializeModuleParts runs, so a failure inside
			// InitializeModuleParts is reported by ThrowModuleLoadException with text read back
			// through GetGcroot.
			Module1.AssignGcroot((gcroot*)support, "The C++ module failed to load.\n");
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The increment sits in the finally of an empty try so it cannot be cut off between
				// the increment and setting flag. CleanupLanguageSupport then decrements
				// DomainCount only if this increment really happened.
				Interlocked.Increment(ref Module1.DomainCount);
				flag = true;
			}
			Module1.InitializeModuleParts(support);
		}
		catch (System.Exception ex)
		{
			if (flag)
			{
				// Cleanup runs only if the DomainCount increment happened. This keeps the count
				// from dropping below the number of increments.
				Module1.CleanupLanguageSupport(support, ex);
			}
			// The message comes from the gcroot inside support. Any AssignGcroot call made before
			// the failure has replaced the generic text set at the start of this method.
			Module1.ThrowModuleLoadException(Module1.GetGcroot((gcroot*)support), ex);
		}
		catch
		{
			if (flag)
			{
				Module1.CleanupLanguageSupport(support, null);
			}
			// Same path for thrown objects that are not System.Exception. No inner exception is
			// available, so null is passed.
			Module1.ThrowModuleLoadException(Module1.GetGcroot((gcroot*)support), (System.Exception)null);
		}
	}

	/// <summary>
	/// The LanguageSupport block begins with its gcroot, so constructing the gcroot is all this
	/// does. The same pointer is returned for chaining.
	/// </summary>
	internal unsafe static CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* support)
	{
		Module1.ConstructGcroot((gcroot*)support);
		return support;
	}

	internal unsafe static void DestroyLanguageSupport(CrtImplementationDetails.LanguageSupport* support)
	{
		// Frees the GCHandle inside support. After this, GetGcroot and AssignGcroot must not be
		// called on it until ConstructGcroot runs again.
		Module1.DestroyGcroot((gcroot*)support);
	}

	/// <summary>
	/// The first 4 bytes of gcroot hold a GCHandle value. ConstructGcroot allocates the handle with
	/// an empty target, AssignGcroot points it at a message string, GetGcroot reads the string
	/// back, and DestroyGcroot frees it and zeroes the field.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static gcroot* ConstructGcroot(gcroot* self)
	{
		// GCHandle.Alloc(null) creates a normal handle with no target yet. Its value is kept in 32
		// bits in the first word of self.
		IntPtr value = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(int*)self = (int)((void*)value);
		return self;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void DestroyGcroot(gcroot* self)
	{
		IntPtr intPtr = new IntPtr(*(int*)self);
		System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		// Freeing the handle and then zeroing the word means a later read of the field sees 0
		// instead of a freed handle value.
		gchandle.Free();
		*(int*)self = 0;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static gcroot* AssignGcroot(gcroot* self, string message)
	{
		IntPtr intPtr = new IntPtr(*(int*)self);
		System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		// Replacing Target keeps the same handle. Only the last message assigned survives.
		gchandle.Target = message;
		return self;
	}

	internal unsafe static string GetGcroot(gcroot* self)
	{
		IntPtr intPtr = new IntPtr(*(int*)self);
		System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		// Returns null if nothing was assigned since ConstructGcroot. The cast accepts only string
		// targets, which AssignGcroot guarantees here.
		return (string)gchandle.Target;
	}

	internal unsafe static sbyte* LogicErrorWhat(std.logic_error* self)
	{
		return Module1.dvm((std.r*)((byte*)self + 12));
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static System.ValueType GetLockHandle()
	{
		// Returns null when no lock handle was ever stored in LockHandle.
		if (Module1.LockHandle != null)
		{
			IntPtr value = new IntPtr(Module1.LockHandle);
			// The stored value is turned back into a GCHandle and boxed as a ValueType, so callers
			// must unbox it as a GCHandle.
			return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(value);
		}
		return null;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool HasLock()
	{
		int hasLock;
		if (Module1.GetLockObject() == null)
		{
			hasLock = 0;
		}
		else
		{
			hasLock = 1;
		}
		// Whether a lock exists depends only on GetLockObject being non-null. LockUserCount plays
		// no part in this test.
		return (byte)hasLock != 0;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void AddLockUser()
	{
		// The lock object is created only on first use. LockUserCount counts nested users, so after
		// the first call LockUserCount is 1. Each __dealloc_global_lock call takes one off, and
		// FreeLockHandle runs when the count reaches 0.
		if (!Module1.HasLock())
		{
			// Clearing LockHandle before SetLockObject and resetting the count makes the new lock
			// start from a known state with zero users.
			object obj = new object();
			Module1.LockHandle = null;
			Module1.SetLockObject(obj);
			Module1.LockUserCount = 0;
		}
		Module1.LockUserCount = Module1.LockUserCount + 1;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool EnterLock()
	{
		// The monitor is entered only if the lock exists. The return value tells the caller
		// whether it must call ExitLock to exit it.
		bool result = false;
		if (Module1.HasLock())
		{
			Monitor.Enter(Module1.GetLockObject());
			result = true;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool ExitLock()
	{
		bool result = false;
		if (Module1.HasLock())
		{
			// Like EnterLock, this acts only when the lock object exists. Callers pair it with a
			// true result from EnterLock.
			Monitor.Exit(Module1.GetLockObject());
			result = true;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool __alloc_global_lock()
	{
		Module1.AddLockUser();
		// Returns whether a lock object is present after adding a user. The exit-list setup below
		// runs only when this is true.
		return Module1.HasLock();
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void __dealloc_global_lock()
	{
		// Each call undoes one AddLockUser. With two users, the first call leaves 1 and the second
		// reaches 0, which frees the handle.
		Module1.LockUserCount = Module1.LockUserCount - 1;
		if (Module1.LockUserCount == 0)
		{
			Module1.FreeLockHandle();
		}
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (Module1.__alloc_global_lock() == flag)
		{
			// 128 bytes hold 32 slots of 4 bytes each, matching __exit_list_size of 32. Begin and
			// end start equal, which marks an empty list.
			IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			Module1.__onexitbegin_m = (delegate*<void>*)Module1._encode_pointer(intPtr.ToPointer());
			Module1.__onexitend_m = Module1.__onexitbegin_m;
			Module1.__exit_list_size = 32u;
			result = 1;
		}
		// Returns 1 only when the lock was available and the list was set up, and 0 otherwise.
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (Module1.__alloc_global_lock() == flag)
		{
			IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			Module1.__onexitbegin_app_domain = (delegate*<void>*)Module1._encode_pointer(intPtr.ToPointer());
			Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
			Module1.__exit_list_size_app_domain = 32u;
		}
		// Unlike _initatexit_m, this reports 1 even when the lock was not available and no list
		// was allocated.
		return 1;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static System.ModuleHandle ThisModuleHandle()
	{
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
	{
		// The argument carries a metadata token rather than a real address. It is cast to int and
		// resolved within this module, so a token from another module makes ResolveMethodHandle
		// throw.
		IntPtr functionPointer = Module1.ThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	internal unsafe static wxString* cuc(wxString* self)
	{
		*(int*)self = (int)Module1.wxEmptyString;
		return self;
	}

	internal unsafe static void cud(wxString* self)
	{
		// The header sits 12 bytes before the character data that the string word points at, and
		// its nRefs field decides the release.
		wxStringData* ptr = (wxStringData*)((byte*)(*(int*)self) - 12);
		// An nRefs of -1 is left untouched, so such data is never counted down or freed.
		bool flag = ptr->nRefs == -1;
		if (!flag)
		{
			int nRefs = ptr->nRefs;
			ptr->nRefs = nRefs - 1;
			// The block is freed only when the count drops to zero. For example, nRefs 1 becomes 0
			// and is freed, while nRefs 3 becomes 2 and is kept.
			if (nRefs - 1 == 0)
			{
				free(ptr);
			}
		}
	}

	/// <summary>
	/// From here on, many methods forward self, cast to a base type, to one shared routine: eer for
	/// list nodes, egz for lists, cuy for event types, eij for controls. Only the cast differs
	/// between them.
	/// </summary>
	internal unsafe static void cuk(wxObjectListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void cum(wxStringListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void cuo(wxStringList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	/// <summary>
	/// Writes xx to the first 4 bytes and yy to the next 4. Self is returned so the call can be
	/// used inline.
	/// </summary>
	internal unsafe static wxSize* cup(wxSize* self, int xx, int yy)
	{
		*(int*)self = xx;
		*(int*)((byte*)self + 4) = yy;
		return self;
	}

	internal unsafe static void cur(wxwxGDIImageHandlerListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void cut(wxGDIImageHandlerList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	internal unsafe static void cva(wxNotifyEvent* self)
	{
		Module1.cuy((wxCommandEvent*)self);
	}

	internal unsafe static void cvc(wxScrollEvent* self)
	{
		Module1.cuy((wxCommandEvent*)self);
	}

	internal unsafe static void cwb(wxChildFocusEvent* self)
	{
		Module1.cuy((wxCommandEvent*)self);
	}

	internal unsafe static void cxl(wxWindowCreateEvent* self)
	{
		Module1.cuy((wxCommandEvent*)self);
	}

	internal unsafe static void cxn(wxWindowDestroyEvent* self)
	{
		Module1.cuy((wxCommandEvent*)self);
	}

	internal unsafe static void cxr(wxClipboardTextEvent* self)
	{
		Module1.cuy((wxCommandEvent*)self);
	}

	internal unsafe static void cxt(wxContextMenuEvent* self)
	{
		Module1.cuy((wxCommandEvent*)self);
	}

	internal unsafe static void cxx(wxwxModuleListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void cxz(wxModuleList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	internal unsafe static void cyh(wxWindowListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void cyj(wxWindowList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	internal unsafe static void cyq(wxTopLevelWindow* self)
	{
		Module1.ehk((wxTopLevelWindowMSW*)self);
	}

	internal unsafe static void czb(wxButtonBase* self)
	{
		Module1.eij((wxControl*)self);
	}

	internal unsafe static void czf(wxwxMenuListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void czh(wxMenuList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	internal unsafe static void czj(wxwxMenuItemListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void czl(wxMenuItemList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	internal unsafe static void czn(wxwxMenuInfoListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void czp(wxMenuInfoList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	internal unsafe static void czz(wxStaticTextBase* self)
	{
		Module1.eij((wxControl*)self);
	}

	internal unsafe static void dac(wxStaticText* self)
	{
		Module1.eij((wxControl*)self);
	}

	internal unsafe static void dae(wxwxToolBarToolsListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void dag(wxToolBarToolsList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	internal unsafe static void dai(wxwxSizerItemListNode* self)
	{
		Module1.eer((wxNodeBase*)self);
	}

	internal unsafe static void dak(wxSizerItemList* self)
	{
		Module1.egz((wxListBase*)self);
	}

	internal unsafe static void dau(wxArrayInt* self)
	{
		Module1.egx((wxBaseArrayInt*)self);
	}

	internal unsafe static void dav(wxEvtHandler* self, int winid, int eventType, b.ba func, wxObject* userData, wxEvtHandler* eventSink)
	{
		// Fills the missing last id with -1 and forwards to the seven-argument dav with the other
		// arguments unchanged.
		Module1.dav(self, winid, -1, eventType, func, userData, eventSink);
	}

	internal unsafe static void dav(wxEvtHandler* self, int eventType, b.ba func, wxObject* userData, wxEvtHandler* eventSink)
	{
		// Both ids become -1 when only an event type is given.
		Module1.dav(self, -1, -1, eventType, func, userData, eventSink);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool daw(wxEvtHandler* self, int eventType, b.ba func, wxObject* userData, wxEvtHandler* eventSink)
	{
		b.ba func2 = func;
		// Same defaulting as dav: both ids -1, everything else passed through, and the result
		// returned as is.
		return Module1.daw(self, -1, -1, eventType, func2, userData, eventSink);
	}

	internal unsafe static void dba(wxFlexGridSizer* self, int direction)
	{
		*(int*)((byte*)self + 164) = direction;
	}

	internal unsafe static void dbb(wxFlexGridSizer* self, wxFlexSizerGrowMode mode)
	{
		*(int*)((byte*)self + 168) = (int)mode;
	}

	internal unsafe static void dbg(wxAcceleratorArray* self)
	{
		// Forwards to dyu with self cast to its base array type.
		Module1.dyu((wxBaseArrayPtrVoid*)self);
	}

	internal unsafe static void dbt(wxToggleButton* self)
	{
		Module1.eij((wxControl*)self);
	}

	internal unsafe static void dcc(wxGauge95* self)
	{
		Module1.ems((wxGaugeBase*)self);
	}

	internal unsafe static void dci(wxCheckBoxBase* self)
	{
		Module1.eij((wxControl*)self);
	}

	internal unsafe static void dck(wxCheckBox* self)
	{
		Module1.eij((wxControl*)self);
	}

	/// <summary>
	/// This handler and the ones after it all have the same body: they write 1 to byte 32 of the
	/// event and never read self. Only the owner and event types differ.
	/// </summary>
	internal unsafe static void dcu(MainFrameBase* self, wxCloseEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dcv(MainFrameBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dcw(MainFrameBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dcx(MainFrameBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dcy(MainFrameBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dcz(MainFrameBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dda(MainFrameBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddb(JetFeeder3IntervalDialogBase* self, wxFocusEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddc(JetFeeder3IntervalDialogBase* self, wxFocusEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddd(JetFeeder3IntervalDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dde(JetFeeder3IntervalDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddf(JetFeeder3IntervalDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddg(JetFeeder3IntervalDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddh(JetFeeder3IntervalDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddi(ProgramPanelBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddj(ProgramPanelBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddk(ProgramPanelBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddl(ProgramPanelBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddm(ProgramPanelBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddn(USBProgrammerDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddo(USBProgrammerDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddp(USBProgrammerDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddq(JetFeeder3PanelBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddr(JetFeeder3PanelBase* self, wxFocusEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dds(JetFeeder3PanelBase* self, wxFocusEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddt(JetFeeder3PanelBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddu(JetFeeder3PanelBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddv(USBProgramDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddw(JetFeeder3APanelBase* self, wxMouseEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddx(JetFeeder3APanelBase* self, wxPaintEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddy(AdvanceSelectDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void ddz(AdvanceSelectDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dea(AdvanceSelectDialogBase* self, wxCommandEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void deb(JetFeeder3LegendPanelBase* self, wxMouseEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	internal unsafe static void dec(JetFeeder3LegendPanelBase* self, wxPaintEvent* @event)
	{
		*((byte*)@event + 32) = 1;
	}

	/// <summary>
	/// Both arguments are ignored. This form of delete neither frees nor changes memory.
	/// </summary>
	internal unsafe static void delete(void* pointer, void* place)
	{
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool GetAttrib(XML_Tag* tag, std.r* name, std.r* data)
	{
		uint index = 0u;
		// Attributes are stored in a block at byte 60 of the tag. The words at 12 and 16 inside it
		// bound the elements, and each element is 56 bytes. For example, 1000 and 1168 give 3
		// attributes.
		std.fq* attributes = (std.fq*)((byte*)tag + 60);
		if (0u < (uint)((*(int*)((byte*)attributes + 16) - *(int*)((byte*)attributes + 12)) / 56))
		{
			int offset = 0;
			do
			{
				std.fq* list = (std.fq*)((byte*)tag + 60);
				// The count is read again on each pass, and an index at or past it goes to
				// _invalid_parameter_noinfo before any element is touched.
				if (index >= (uint)((*(int*)((byte*)list + 16) - *(int*)((byte*)list + 12)) / 56))
				{
					_invalid_parameter_noinfo();
				}
				// offset advances 56 bytes per pass in step with index. A result of 0 from exr
				// counts as a match.
				if (Module1.exr((std.r*)(*(int*)((byte*)list + 12) + offset), name) == 0)
				{
					std.fq* found = (std.fq*)((byte*)tag + 60);
					if (index >= (uint)((*(int*)((byte*)found + 16) - *(int*)((byte*)found + 12)) / 56))
					{
						_invalid_parameter_noinfo();
					}
					// The value sits 28 bytes into the matching element. For index 2 that is 2 *
					// 56 + 28 = 140 bytes past the first element.
					Module1.exq(data, (std.r*)(*(int*)((byte*)found + 12) + (int)(index * 56u) + 28));
					return true;
				}
				index += 1u;
				offset += 56;
				attributes = (std.fq*)((byte*)tag + 60);
			}
			while (index < (uint)((*(int*)((byte*)attributes + 16) - *(int*)((byte*)attributes + 12)) / 56));
		}
		// Also reached directly when there are no attributes, so data is left unchanged whenever
		// no name matches.
		return false;
	}

	internal unsafe static std.fi* GetIntervalVector(JetFeeder3APanel* panel)
	{
		// Returns the address of the vector inside the panel, so changes through the result change
		// the panel.
		return (std.fi*)((byte*)panel + 364);
	}

	internal unsafe static void ReleaseContainerProxy(std.fs* self)
	{
		// Releases whatever the first word of self points at.
		Module1.delete((void*)(*(int*)self));
	}

	internal unsafe static void ReleaseContainerProxy(std.fu* self)
	{
		Module1.delete((void*)(*(int*)self));
	}

	internal unsafe static void ClearRegionVector(std.fl* self)
	{
		uint first = (uint)(*(int*)((byte*)self + 12));
		// A null begin means nothing was allocated, so only the three words are cleared.
		if (first != 0u)
		{
			Module1.delete((void*)first);
		}
		*(int*)((byte*)self + 12) = 0;
		*(int*)((byte*)self + 16) = 0;
		*(int*)((byte*)self + 20) = 0;
	}

	internal unsafe static void DestroyIntervals(std.fi* self, JF3Interval* _First, JF3Interval* _Last)
	{
		std._Nonscalar_ptr_iterator_tag itag = default(std._Nonscalar_ptr_iterator_tag);
		// The allocator area at self+8 is passed along with the range. The storage itself is not
		// freed here.
		Module1.DestroyIntervalRange(_First, _Last, (std.ft*)((byte*)self + 8), itag);
	}

	internal unsafe static void ClearIntervalVector(std.fi* self)
	{
		uint first = (uint)(*(int*)((byte*)self + 12));
		if (first != 0u)
		{
			std._Nonscalar_ptr_iterator_tag itag = default(std._Nonscalar_ptr_iterator_tag);
			// Elements in [begin, end) are destroyed before the buffer is freed. The words are
			// then zeroed so the vector reads as empty.
			Module1.DestroyIntervalRange((JF3Interval*)first, (JF3Interval*)(*(int*)((byte*)self + 16)), (std.ft*)((byte*)self + 8), itag);
			Module1.delete((void*)(*(int*)((byte*)self + 12)));
		}
		*(int*)((byte*)self + 12) = 0;
		*(int*)((byte*)self + 16) = 0;
		*(int*)((byte*)self + 20) = 0;
	}

	internal unsafe static byte* FillBytes(std.fj* self, byte* _Ptr, uint _Count, byte* _Val)
	{
		// Writes the single byte *_Val into _Count places. The result is the end of the filled
		// range, for example 5 bytes from 3000 gives 3005, and a count of 0 returns _Ptr
		// untouched.
		uint remaining = _Count;
		byte* ptr = _Ptr;
		if (_Count > 0u)
		{
			do
			{
				*ptr = *_Val;
				remaining -= 1u;
				ptr += 1;
			}
			while (remaining > 0u);
		}
		return _Ptr + _Count;
	}

	internal unsafe static void DeallocateRegions(std.gb* self, JF3Region* _Ptr, uint count)
	{
		// count is ignored; the whole block is released through delete.
		Module1.delete((void*)_Ptr);
	}

	internal unsafe static void DeallocateIntervals(std.ft* self, JF3Interval* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	internal unsafe static void DeallocateAttribs(std.fx* self, XML_Attrib* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	internal unsafe static void DeallocateBytes(std.gc* self, byte* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	internal unsafe static std.ff* RegionVectorBegin(std.fl* self, std.ff* _Result)
	{
		JF3Region* ptr = (JF3Region*)(*(int*)((byte*)self + 12));
		*(int*)_Result = 0;
		// Checks that begin does not lie past end. The first word of self is copied into the
		// result along with the begin pointer.
		if (!((nuint)ptr <= (uint)(*(int*)((byte*)self + 16))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)_Result = *(int*)self;
		*(int*)((byte*)_Result + 4) = (int)ptr;
		return _Result;
	}

	internal unsafe static std.ff* RegionVectorEnd(std.fl* self, std.ff* _Result)
	{
		JF3Region* ptr = (JF3Region*)(*(int*)((byte*)self + 16));
		*(int*)_Result = 0;
		// Same layout as RegionVectorBegin, but with the end pointer, checked against begin.
		if (!((uint)(*(int*)((byte*)self + 12)) <= (nuint)ptr))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)_Result = *(int*)self;
		*(int*)((byte*)_Result + 4) = (int)ptr;
		return _Result;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool AllocateRegionVector(std.fl* self, uint _Capacity)
	{
		*(int*)((byte*)self + 12) = 0;
		*(int*)((byte*)self + 16) = 0;
		*(int*)((byte*)self + 20) = 0;
		if (_Capacity == 0u)
		{
			return false;
		}
		// JF3Region elements are 16 bytes, and 268435455 * 16 = 4294967280 still fits in 32 bits.
		// Anything larger would overflow the end-of-storage pointer, so it goes to
		// ThrowRegionVectorTooLong.
		if (_Capacity > 268435455u)
		{
			Module1.ThrowRegionVectorTooLong();
		}
		// begin and end both start at the new block, so the vector has room but no elements. For
		// capacity 4 at 5000, capacity-end becomes 5064.
		JF3Region* ptr = Module1.AllocateRegions((std.gb*)((byte*)self + 8), _Capacity);
		*(int*)((byte*)self + 12) = (int)ptr;
		*(int*)((byte*)self + 16) = (int)ptr;
		*(int*)((byte*)self + 20) = (int)((byte*)ptr + (int)_Capacity * 16);
		return true;
	}

	internal unsafe static JF3Interval* CopyIntervals(JF3Interval* _First, JF3Interval* _Last, JF3Interval* _Dest)
	{
		// Copies forward each 88-byte JF3Interval with CopyInterval. The result is the end of
		// the destination, for example 3 intervals (264 bytes) from dest 2000 gives 2264. Forward
		// order suits overlaps where dest is below the source.
		JF3Interval* result = (JF3Interval*)(((nint)_Last - (nint)_First) / 88 * 88 + (nint)_Dest);
		JF3Interval* current = _First;
		if (_First != _Last)
		{
			nint delta = (nint)_Dest - (nint)_First;
			do
			{
				Module1.CopyInterval((JF3Interval*)(delta + (nint)current), current);
				current = (JF3Interval*)((byte*)current + 88);
			}
			while (current != _Last);
		}
		return result;
	}

	internal unsafe static JF3Interval* CopyIntervalsBackward(JF3Interval* _First, JF3Interval* _Last, JF3Interval* _Dest)
	{
		// Here _Dest is the end of the target. Two intervals (176 bytes) ending at 3000 give a
		// start of 2824. Copying runs last to first, which suits overlaps where the target lies
		// above the source.
		JF3Interval* result = (JF3Interval*)((nint)_Dest - ((nint)_Last - (nint)_First) / 88 * 88);
		JF3Interval* current = _Last;
		if (_First != _Last)
		{
			nint delta = (nint)_Dest - (nint)_Last;
			do
			{
				current = (JF3Interval*)((byte*)current - 88);
				Module1.CopyInterval((JF3Interval*)(delta + (nint)current), current);
			}
			while (current != _First);
		}
		return result;
	}

	internal unsafe static void FillAttribs(XML_Attrib* _First, XML_Attrib* _Last, XML_Attrib* _Val)
	{
		XML_Attrib* ptr = _First;
		if (_First != _Last)
		{
			// Each attribute is two 28-byte parts, and both are copied from _Val. Every element in
			// [_First, _Last) ends up equal to *_Val.
			XML_Attrib* ptr2 = (XML_Attrib*)((byte*)_Val + 28);
			do
			{
				Module1.exq((std.r*)ptr, (std.r*)_Val);
				Module1.exq((std.r*)((byte*)ptr + 28), (std.r*)ptr2);
				ptr = (XML_Attrib*)((byte*)ptr + 56);
			}
			while (ptr != _Last);
		}
	}

	internal unsafe static byte* MoveByteRange(std.fj* self, byte* _First, byte* _Last, byte* _Ptr)
	{
		// memmove_s handles overlapping ranges. The result is _Ptr plus the byte count, for
		// example 10 bytes to 4000 returns 4010.
		uint size = (uint)(int)(_Last - _First);
		byte* result = _Ptr + size;
		if (size > 0u)
		{
			memmove_s((void*)_Ptr, size, (void*)_First, size);
		}
		return result;
	}

	internal unsafe static byte* CopyBytesBackward(byte* _First, byte* _Last, byte* _Dest)
	{
		int size = (int)(_Last - _First);
		// _Dest marks the end of the target, so the bytes land just before it. 10 bytes to 4010
		// start at 4000, and that start is returned.
		byte* ptr = _Dest - size;
		if (size > 0)
		{
			memmove_s((void*)ptr, (uint)size, (void*)_First, (uint)size);
		}
		return ptr;
	}

	internal unsafe static void ReleaseContainerProxy(std.gf* self)
	{
		Module1.delete((void*)(*(int*)self));
	}

	internal unsafe static void ReleaseContainerProxy(std.gg* self)
	{
		Module1.delete((void*)(*(int*)self));
	}

	internal unsafe static void ClearDeviceVector(std.gd* self)
	{
		uint first = (uint)(*(int*)((byte*)self + 12));
		if (first != 0u)
		{
			std._Nonscalar_ptr_iterator_tag itag = default(std._Nonscalar_ptr_iterator_tag);
			// Devices are destroyed through DestroyDeviceRange with the allocator area at self+8,
			// and then the buffer is freed.
			Module1.DestroyDeviceRange((DratavioDevices.Device*)first, (DratavioDevices.Device*)(*(int*)((byte*)self + 16)), (std.gh*)((byte*)self + 8), itag);
			Module1.delete((void*)(*(int*)((byte*)self + 12)));
		}
		*(int*)((byte*)self + 12) = 0;
		*(int*)((byte*)self + 16) = 0;
		*(int*)((byte*)self + 20) = 0;
	}

	internal unsafe static void ClearEventVector(std.ge* self)
	{
		uint first = (uint)(*(int*)((byte*)self + 12));
		if (first != 0u)
		{
			DratavioDevices.Event* last = (DratavioDevices.Event*)(*(int*)((byte*)self + 16));
			DratavioDevices.Event* current = (DratavioDevices.Event*)first;
			if (current != last)
			{
				do
				{
					// Events are 32 bytes each. dvl is called on the start of each one, from first
					// to last.
					Module1.dvl((std.r*)current);
					current = (DratavioDevices.Event*)((byte*)current + 32);
				}
				while (current != last);
			}
			// The buffer is freed only after every element has gone through dvl. The vector words
			// are then zeroed as in the other Clear methods.
			Module1.delete((void*)(*(int*)((byte*)self + 12)));
		}
		*(int*)((byte*)self + 12) = 0;
		*(int*)((byte*)self + 16) = 0;
		*(int*)((byte*)self + 20) = 0;
	}

	internal unsafe static void DestroyDevices(std.gd* self, DratavioDevices.Device* _First, DratavioDevices.Device* _Last)
	{
		std._Nonscalar_ptr_iterator_tag itag = default(std._Nonscalar_ptr_iterator_tag);
		Module1.DestroyDeviceRange(_First, _Last, (std.gh*)((byte*)self + 8), itag);
	}

	internal unsafe static void DeallocateDevices(std.gh* self, DratavioDevices.Device* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	internal unsafe static void DestroyEvents(std.ge* self, DratavioDevices.Event* _First, DratavioDevices.Event* _Last)
	{
		// Calls dvl on each 32-byte event in [_First, _Last) without freeing any storage. An empty
		// range does nothing.
		DratavioDevices.Event* current = _First;
		if (_First != _Last)
		{
			do
			{
				Module1.dvl((std.r*)current);
				current = (DratavioDevices.Event*)((byte*)current + 32);
			}
			while (current != _Last);
		}
	}

	internal unsafe static void DeallocateEvents(std.gi* self, DratavioDevices.Event* _Ptr, uint count)
	{
		// count is ignored; only the pointer is released.
		Module1.delete((void*)_Ptr);
	}
}
