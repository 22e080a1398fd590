/*
 * Tests Module1's load and unload: the per-domain and per-module exit lists, the counted global
 * lock, the startup checks, the gcroot holder and method-token resolution. Exit lists hold encoded
 * function pointers, and the tests append to them through Add. The runs log records which entries
 * ran and in what order. Module1's statics are shared by every test, so tests save and restore
 * what they change or reset it before use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public unsafe class ModuleTests
{
	/// <summary>
	/// Every exit entry appends to this log, and tests clear it before reading it.
	/// </summary>
	private static readonly List<string> runs = new List<string>();

	private static void First()
	{
		runs.Add("first");
	}

	private static void Second()
	{
		runs.Add("second");
	}

	private static void Throwing()
	{
		throw new InvalidOperationException("exit entry");
	}

	// Loads the module as its only holder.
	private static void Load()
	{
		// The construct, initialize and destroy calls run in this order on the same stack record.
		Module1.DomainCount = 0;
		CrtImplementationDetails.LanguageSupport support;
		Module1.ConstructLanguageSupport(&support);
		Module1.InitializeLanguageSupport(&support);
		Module1.DestroyLanguageSupport(&support);
	}

	private static void* Add(void* encodedEnd, void* function)
	{
		// Decodes the list's end pointer, stores the encoded function in that slot and returns the
		// encoded pointer to the next slot. The caller must store the result back as the new end.
		// In the test with First and Second, two chained calls fill slots 0 and 1 and leave the
		// end at slot 2.
		void** end = (void**)Module1._decode_pointer(encodedEnd);
		*end = Module1._encode_pointer(function);
		return Module1._encode_pointer(end + 1);
	}

	[Fact]
	public void UnloadRunsTheDomainExitListOnceAndTheLastHolderEndsTheModule()
	{
		Load();
		runs.Clear();
		Module1.__onexitend_app_domain = Add(Module1.__onexitend_app_domain, (void*)(delegate*<void>)&First);
		Module1.DomainUnload(null, EventArgs.Empty);
		// The second unload does not run First again, so runs holds "first" exactly once.
		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.Equal(new[] { "first" }, runs);
		Assert.False(Module1.DefaultDomainInitializedPerProcess);
		Assert.False(Module1.DefaultDomainInitializedNative);
	}

	[Fact]
	public void AFailedCleanupCarriesBothExceptions()
	{
		Load();
		// Throwing is appended so that running the exit list during cleanup throws.
		Module1.__onexitend_app_domain = Add(Module1.__onexitend_app_domain, (void*)(delegate*<void>)&Throwing);
		Exception original = new Exception("load");
		// Cleanup wraps the failure: the exception passed in becomes InnerException, and the exit
		// entry's exception becomes NestedException.
		CrtImplementationDetails.ModuleLoadException failure = Assert.Throws<CrtImplementationDetails.ModuleLoadException>(() => Module1.CleanupLanguageSupport(null, original));
		// Setting end back to begin empties the domain list, so the Throwing entry does not stay
		// behind for later tests.
		Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
		Assert.Same(original, failure.InnerException);
		Assert.Equal("exit entry", failure.NestedException.Message);
	}

	[Fact]
	public void ExitListStartsEmptyAndRunsLastFirst()
	{
		// A new list is empty (begin equals end) and has room for 32 entries.
		Assert.Equal(1, Module1._initatexit_m());
		Assert.True(Module1.__onexitbegin_m == Module1.__onexitend_m);
		Assert.Equal(32u, Module1.__exit_list_size);
		runs.Clear();
		Module1.__onexitend_m = Add(Add(Module1.__onexitend_m, (void*)(delegate*<void>)&First), (void*)(delegate*<void>)&Second);
		// Entries run from the end back to the start, so Second runs before First, and afterwards
		// begin is null.
		Module1._exit_callback();
		Assert.Equal(new[] { "second", "first" }, runs);
		Assert.True(Module1.__onexitbegin_m == null);
	}

	[Fact]
	public void LockIsReleasedWhenItsLastUserLeaves()
	{
		// The current user count is saved so it can be restored after the lock is torn down.
		int users = Module1.LockUserCount;
		Assert.True(Module1.__alloc_global_lock());
		Assert.True(Module1.EnterLock());
		Assert.True(Module1.ExitLock());
		// The loop runs users + 1 times, which releases the lock here: HasLock is then false and
		// EnterLock fails.
		for (int user = 0; user <= users; user++)
		{
			Module1.__dealloc_global_lock();
		}
		Assert.False(Module1.HasLock());
		Assert.False(Module1.EnterLock());
		// The earlier users are added back so later tests see the same count.
		for (int user = 0; user < users; user++)
		{
			Module1.AddLockUser();
		}
	}

	[Fact]
	public void StartupRulesOfIsSafeForManagedCodeAndNeedsInitialization()
	{
		Assert.True(Module1.IsSafeForManagedCode());
		// A dllmain reason of 1 makes IsSafeForManagedCode false, and 3 makes it true. A vcclrit
		// reason of 1 with dllmain at 0 also gives true.
		Module1.__native_dllmain_reason = 1u;
		Assert.False(Module1.IsSafeForManagedCode());
		Module1.__native_dllmain_reason = 3u;
		Assert.True(Module1.IsSafeForManagedCode());
		Module1.__native_dllmain_reason = 0u;
		Module1.__native_vcclrit_reason = 1u;
		Assert.True(Module1.IsSafeForManagedCode());
		// Both reasons are set to uint.MaxValue before the NeedsInitialization checks.
		Module1.__native_dllmain_reason = Module1.__native_vcclrit_reason = 4294967295u;
		bool perProcess = Module1.DefaultDomainInitializedPerProcess, native = Module1.DefaultDomainInitializedNative;
		__enative_startup_state state = Module1.__native_startup_state;
		Module1.DefaultDomainInitializedPerProcess = true;
		Module1.DefaultDomainInitializedNative = false;
		Module1.__native_startup_state = __enative_startup_state.__initialized;
		// Per-process init alone needs nothing more once the state is initialized. An
		// uninitialized state, or native init without per-process init, does need it.
		Assert.False(Module1.NeedsInitialization());
		Module1.__native_startup_state = __enative_startup_state.__uninitialized;
		Assert.True(Module1.NeedsInitialization());
		Module1.DefaultDomainInitializedPerProcess = false;
		Module1.DefaultDomainInitializedNative = true;
		Module1.__native_startup_state = __enative_startup_state.__initialized;
		Assert.True(Module1.NeedsInitialization());
		Module1.DefaultDomainInitializedPerProcess = perProcess;
		Module1.DefaultDomainInitializedNative = native;
		Module1.__native_startup_state = state;
	}

	[Fact]
	public void MessageHolderKeepsItsMessageUntilFreed()
	{
		gcroot holder;
		// A new holder returns null, and after DestroyGcroot the int at its start is 0.
		Module1.ConstructGcroot(&holder);
		Assert.Null(Module1.GetGcroot(&holder));
		Module1.AssignGcroot(&holder, "message");
		Assert.Equal("message", Module1.GetGcroot(&holder));
		Module1.DestroyGcroot(&holder);
		Assert.Equal(0, *(int*)&holder);
	}

	[Fact]
	public void ResolveMethodTurnsAMethodTokenIntoItsFunctionPointer()
	{
		MethodInfo method = typeof(Module1).GetMethod("HasPerProcess", BindingFlags.NonPublic | BindingFlags.Static);
		// The metadata token is passed in as if it were a function pointer, and the result must
		// match what reflection gives for HasPerProcess.
		Assert.Equal(method.MethodHandle.GetFunctionPointer(), (IntPtr)Module1.ResolveMethod((delegate*<void*>)method.MetadataToken));
	}
}
