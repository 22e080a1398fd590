using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public unsafe class ModuleTests
{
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
		Module1.ju = 0;
		c.LanguageSupport support;
		Module1.ctb(&support);
		Module1.cta(&support);
		Module1.ctc(&support);
	}

	private static void* Add(void* encodedEnd, void* function)
	{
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
		Module1.csy(null, EventArgs.Empty);
		Module1.csy(null, EventArgs.Empty);
		Assert.Equal(new[] { "first" }, runs);
		Assert.False(Module1.jr);
		Assert.False(Module1.jt);
	}

	[Fact]
	public void AFailedCleanupCarriesBothExceptions()
	{
		Load();
		Module1.__onexitend_app_domain = Add(Module1.__onexitend_app_domain, (void*)(delegate*<void>)&Throwing);
		Exception original = new Exception("load");
		c.ModuleLoadException failure = Assert.Throws<c.ModuleLoadException>(() => Module1.csz(null, original));
		Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
		Assert.Same(original, failure.InnerException);
		Assert.Equal("exit entry", failure.NestedException.Message);
	}

	[Fact]
	public void ExitListStartsEmptyAndRunsLastFirst()
	{
		Assert.Equal(1, Module1._initatexit_m());
		Assert.True(Module1.kv == Module1.kw);
		Assert.Equal(32u, Module1.ku);
		runs.Clear();
		Module1.kw = Add(Add(Module1.kw, (void*)(delegate*<void>)&First), (void*)(delegate*<void>)&Second);
		Module1._exit_callback();
		Assert.Equal(new[] { "second", "first" }, runs);
		Assert.True(Module1.kv == null);
	}

	[Fact]
	public void LockIsReleasedWhenItsLastUserLeaves()
	{
		int users = Module1.ky;
		Assert.True(Module1.ctx());
		Assert.True(Module1.ctv());
		Assert.True(Module1.ctw());
		for (int user = 0; user <= users; user++)
		{
			Module1.cty();
		}
		Assert.False(Module1.ctt());
		Assert.False(Module1.ctv());
		for (int user = 0; user < users; user++)
		{
			Module1.ctu();
		}
	}

	[Fact]
	public void StartupRulesOfCsbAndCsf()
	{
		Assert.True(Module1.csb());
		Module1.__native_dllmain_reason = 1u;
		Assert.False(Module1.csb());
		Module1.__native_dllmain_reason = 3u;
		Assert.True(Module1.csb());
		Module1.__native_dllmain_reason = 0u;
		Module1.__native_vcclrit_reason = 1u;
		Assert.True(Module1.csb());
		Module1.__native_dllmain_reason = Module1.__native_vcclrit_reason = 4294967295u;
		bool jr = Module1.jr, jt = Module1.jt;
		__enative_startup_state state = Module1.__native_startup_state;
		Module1.jr = true;
		Module1.jt = false;
		Module1.__native_startup_state = __enative_startup_state.__initialized;
		Assert.False(Module1.csf());
		Module1.__native_startup_state = __enative_startup_state.__uninitialized;
		Assert.True(Module1.csf());
		Module1.jr = false;
		Module1.jt = true;
		Module1.__native_startup_state = __enative_startup_state.__initialized;
		Assert.True(Module1.csf());
		Module1.jr = jr;
		Module1.jt = jt;
		Module1.__native_startup_state = state;
	}

	[Fact]
	public void MessageHolderKeepsItsMessageUntilFreed()
	{
		f holder;
		Module1.ctd(&holder);
		Assert.Null(Module1.ctg(&holder));
		Module1.ctf(&holder, "message");
		Assert.Equal("message", Module1.ctg(&holder));
		Module1.cte(&holder);
		Assert.Equal(0, *(int*)&holder);
	}

	[Fact]
	public void CuaResolvesAMethodTokenToItsFunctionPointer()
	{
		MethodInfo method = typeof(Module1).GetMethod("csd", BindingFlags.NonPublic | BindingFlags.Static);
		Assert.Equal(method.MethodHandle.GetFunctionPointer(), (IntPtr)Module1.cua((delegate*<void*>)method.MetadataToken));
	}
}
