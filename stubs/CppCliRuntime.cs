// Stand-in for the C++/CLI runtime that the compiler links into a mixed module: the state,
// exit lists, lock and exceptions behind Module1's start-up and shutdown. This runtime has one
// application domain, so running a step in the default domain is a direct call.
using System;
using System.Runtime.InteropServices;

namespace c
{
	// Holds the handle of the message that a failed load reports, an f, at offset 0.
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
internal struct f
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
	internal static bool jr;
	internal static bool jt;
	internal static bool jx;
	internal static bool je;
	internal static int jj;
	internal static int iz;
	internal static int ju;
	internal static c.Progress.State jm;
	internal static c.Progress.State jh;
	internal static c.Progress.State jp;
	internal static c.Progress.State jc;
	internal static unsafe void* kx;
	internal static int ky;
	// The exit lists hold encoded function pointers. Their fields and locals are void*, because
	// Mono cannot compile a method whose signature points at a function pointer type.
	internal static unsafe void* kv;
	internal static unsafe void* kw;
	internal static uint ku;
	internal static unsafe void* __onexitbegin_app_domain;
	internal static unsafe void* __onexitend_app_domain;
	internal static uint __exit_list_size_app_domain;

	// This module has a per-process part and a native part.
	internal static bool csd()
	{
		return true;
	}

	internal static bool cse()
	{
		return true;
	}

	internal static unsafe void csu(c.LanguageSupport* support)
	{
		// Resets the state, then starts each part that is not started yet, marking its progress:
		// the default domain (jm), the native start-up (jh), the process (jp) and domain (jc)
		// exit lists. Last it arms the unload handler.
		csh();
		csi();
		csj();
		csk();
		csl();
		csm();
		csn();
		jm = c.Progress.State.Started;
		if (csf())
		{
			csp(support);
		}
		jm = c.Progress.State.Finished;
		jh = c.Progress.State.Started;
		if (__native_startup_state == __enative_startup_state.__uninitialized)
		{
			// The module has no native initialisers of its own to run on the way.
			__native_startup_state = __enative_startup_state.__initialized;
			jx = true;
		}
		jh = c.Progress.State.Finished;
		jp = c.Progress.State.Started;
		if (!jr)
		{
			_initatexit_m();
			jr = true;
		}
		jp = c.Progress.State.Finished;
		jc = c.Progress.State.Started;
		if (!jt)
		{
			_initatexit_app_domain();
			jt = true;
		}
		jc = c.Progress.State.Finished;
		cst(support);
		jj = 1;
	}

	internal static unsafe void csg()
	{
		csc(null);
	}

	internal static unsafe void csx()
	{
		csw(null);
	}

	internal static void dvi(EventHandler handler)
	{
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	internal static void dvf(string message, Exception innerException)
	{
		throw new c.ModuleLoadException(message, innerException);
	}

	internal static void dvh(Exception innerException, Exception nestedException)
	{
		throw new c.ModuleLoadException("The C++ module failed to clean up after a failed load.\n", innerException, nestedException);
	}

	internal static unsafe void ctq(object value)
	{
		kx = (void*)GCHandle.ToIntPtr(GCHandle.Alloc(value));
	}

	internal static object ctr()
	{
		ValueType handle = ctp();
		return handle == null ? null : ((GCHandle)handle).Target;
	}

	internal static unsafe void cts()
	{
		((GCHandle)ctp()).Free();
		kx = null;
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
		RunExitList(ref kv, ref kw, ref ku);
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
			cty();
		}
	}

	internal static void _cexit()
	{
		Console.Out.Flush();
	}
}
