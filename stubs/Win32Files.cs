// Stand-in for the Win32 file functions: a device path is a path of this machine's file system,
// and a handle is the number under which its FileStream is kept.
using System;
using System.Collections.Generic;
using System.IO;

internal partial class Module1
{
	private static readonly Dictionary<int, FileStream> openFiles = new Dictionary<int, FileStream>();
	private static int lastHandle;
	private static uint lastError;

	internal static unsafe void* CreateFileA(sbyte* path, uint access, uint share, void* security, uint disposition, uint flags, void* template)
	{
		// GENERIC_READ is 0x80000000 and GENERIC_WRITE 0x40000000; the file must exist.
		FileAccess fileAccess = (access & 0x80000000u) == 0u ? FileAccess.Write : (access & 0x40000000u) == 0u ? FileAccess.Read : FileAccess.ReadWrite;
		try
		{
			FileStream stream = new FileStream(new string(path), FileMode.Open, fileAccess, (FileShare)share);
			openFiles.Add(++lastHandle, stream);
			lastError = 0u;
			return (void*)lastHandle;
		}
		catch (Exception exception)
		{
			// The low word of the exception's HRESULT is the Win32 error: 2 for a missing file,
			// 3 for a missing folder, 5 for access denied.
			lastError = (uint)exception.HResult & 0xFFFFu;
			return (void*)-1;
		}
	}

	internal static unsafe int CloseHandle(void* handle)
	{
		if (!openFiles.TryGetValue((int)handle, out FileStream stream))
		{
			return 0;
		}
		stream.Dispose();
		openFiles.Remove((int)handle);
		return 1;
	}

	internal static uint GetLastError()
	{
		return lastError;
	}
}
