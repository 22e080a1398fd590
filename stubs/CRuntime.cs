// Stand-in for the C runtime's heap and memory functions: the heap is the process heap that
// Marshal.AllocHGlobal and FreeHGlobal manage.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static unsafe void* @new(uint size)
	{
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	internal static unsafe void delete(void* pointer)
	{
		// Deleting a null pointer does nothing.
		if (pointer != null)
		{
			Marshal.FreeHGlobal((IntPtr)pointer);
		}
	}

	internal static unsafe void free(void* pointer)
	{
		delete(pointer);
	}

	internal static unsafe int memmove_s(void* dest, uint destSize, void* src, uint count)
	{
		// MemoryCopy copies as if through a temporary buffer, so the ranges may overlap.
		Buffer.MemoryCopy(src, dest, destSize, count);
		return 0;
	}

	internal static void _invalid_parameter_noinfo()
	{
		throw new IndexOutOfRangeException("A range check of the C runtime failed.");
	}
}
