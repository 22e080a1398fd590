// Stand-in for the C++/CLI runtime that the compiler links into a mixed module: the state,
// exit lists, lock and exceptions behind Module1's start-up and shutdown. This runtime has one
// application domain, so running a step in the default domain is a direct call.
using System;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
	// Holds the handle of the message that a failed load reports, a gcroot, at offset 0.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct LanguageSupport
	{
	}

	internal class ThisModule
	{
	}

	internal struct Progress
	{
		internal enum State
		{
			Pending,
			Started,
			Finished
		}
	}

	internal class ModuleLoadException : Exception
	{
		internal readonly Exception NestedException;

		internal ModuleLoadException(string message, Exception innerException, Exception nestedException = null) : base(message, innerException)
		{
			NestedException = nestedException;
		}
	}
}

// A GCHandle value.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct gcroot
{
}

internal enum __enative_startup_state
{
	__uninitialized,
	__initialized
}

internal partial class Module1
{
	internal static uint __native_dllmain_reason = 4294967295u;
	internal static uint __native_vcclrit_reason = 4294967295u;
	internal static __enative_startup_state __native_startup_state;
	internal static bool DefaultDomainInitializedPerProcess;
	internal static bool DefaultDomainInitializedNative;
	internal static bool DefaultDomainInitializedNativeFromCCTOR;
	internal static bool IsDefaultDomain;
	internal static int Initialized;
	internal static int Uninitialized;
	internal static int DomainCount;
	internal static CrtImplementationDetails.Progress.State InitializedDefaultAppDomain;
	internal static CrtImplementationDetails.Progress.State InitializedNative;
	internal static CrtImplementationDetails.Progress.State InitializedPerProcess;
	internal static CrtImplementationDetails.Progress.State InitializedPerAppDomain;
	internal static unsafe void* LockHandle;
	internal static int LockUserCount;
	// The exit lists hold encoded function pointers. Their fields and locals are void*, because
	// Mono cannot compile a method whose signature points at a function pointer type.
	internal static unsafe void* __onexitbegin_m;
	internal static unsafe void* __onexitend_m;
	internal static uint __exit_list_size;
	internal static unsafe void* __onexitbegin_app_domain;
	internal static unsafe void* __onexitend_app_domain;
	internal static uint __exit_list_size_app_domain;

	// This module has a per-process part and a native part.
	internal static bool HasPerProcess()
	{
		return true;
	}

	internal static bool HasNative()
	{
		return true;
	}

	internal static unsafe void InitializeModuleParts(CrtImplementationDetails.LanguageSupport* support)
	{
		// Resets the state, then starts each part that is not started yet, marking its progress:
		// the default domain, the native start-up, and the process and domain exit lists. Last it
		// arms the unload handler.
		ResetInitialized();
		ResetUninitialized();
		ResetIsDefaultDomain();
		ResetInitializedDefaultAppDomain();
		ResetInitializedNative();
		ResetInitializedPerProcess();
		ResetInitializedPerAppDomain();
		InitializedDefaultAppDomain = CrtImplementationDetails.Progress.State.Started;
		if (NeedsInitialization())
		{
			InitializeDefaultAppDomain(support);
		}
		InitializedDefaultAppDomain = CrtImplementationDetails.Progress.State.Finished;
		InitializedNative = CrtImplementationDetails.Progress.State.Started;
		if (__native_startup_state == __enative_startup_state.__uninitialized)
		{
			// The module has no native initialisers of its own to run on the way.
			__native_startup_state = __enative_startup_state.__initialized;
			DefaultDomainInitializedNativeFromCCTOR = true;
		}
		DefaultDomainInitializedNative = true;
		InitializedNative = CrtImplementationDetails.Progress.State.Finished;
		InitializedPerProcess = CrtImplementationDetails.Progress.State.Started;
		if (!DefaultDomainInitializedPerProcess)
		{
			_initatexit_m();
			DefaultDomainInitializedPerProcess = true;
		}
		InitializedPerProcess = CrtImplementationDetails.Progress.State.Finished;
		InitializedPerAppDomain = CrtImplementationDetails.Progress.State.Started;
		if (__onexitbegin_app_domain == null)
		{
			_initatexit_app_domain();
		}
		InitializedPerAppDomain = CrtImplementationDetails.Progress.State.Finished;
		InitializeUninitializer(support);
		Initialized = 1;
	}

	internal static unsafe void InitializeDefaultDomain()
	{
		DoNothing(null);
	}

	internal static unsafe void UninitializeDefaultDomain()
	{
		_UninitializeDefaultDomain(null);
	}

	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	internal static void ThrowModuleLoadException(string message, Exception innerException)
	{
		throw new CrtImplementationDetails.ModuleLoadException(message, innerException);
	}

	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new CrtImplementationDetails.ModuleLoadException("The C++ module failed to clean up after a failed load.\n", innerException, nestedException);
	}

	internal static unsafe void SetLockObject(object value)
	{
		LockHandle = (void*)GCHandle.ToIntPtr(GCHandle.Alloc(value));
	}

	internal static object GetLockObject()
	{
		ValueType handle = GetLockHandle();
		return handle == null ? null : ((GCHandle)handle).Target;
	}

	internal static unsafe void FreeLockHandle()
	{
		((GCHandle)GetLockHandle()).Free();
		LockHandle = null;
	}

	// The exit lists keep their pointers encoded: XOR with a cookie, which is its own inverse.
	internal static unsafe void* _encode_pointer(void* pointer)
	{
		return (void*)((nint)pointer ^ 0x5F3A9C17);
	}

	internal static unsafe void* _decode_pointer(void* pointer)
	{
		return _encode_pointer(pointer);
	}

	internal static unsafe void _app_exit_callback()
	{
		RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);
	}

	internal static unsafe void _exit_callback()
	{
		RunExitList(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size);
	}

	private static unsafe void RunExitList(ref void* encodedBegin, ref void* encodedEnd, ref uint size)
	{
		// Runs the entries of a list that was set up last first, frees the list and gives up the
		// lock use that its _initatexit took.
		if (encodedBegin != null)
		{
			void** begin = (void**)_decode_pointer(encodedBegin);
			for (void** entry = (void**)_decode_pointer(encodedEnd); entry != begin; )
			{
				entry--;
				((delegate*<void>)_decode_pointer(*entry))();
			}
			Marshal.FreeHGlobal((IntPtr)begin);
			encodedBegin = null;
			encodedEnd = null;
			size = 0u;
			__dealloc_global_lock();
		}
	}

	internal static void _cexit()
	{
		Console.Out.Flush();
	}
}
