using System.Runtime.InteropServices;

// Builds the native records that the tests hand to Module1, on the heap that Module1 frees.
internal static unsafe class Native
{
	internal static byte* Zeroed(int size)
	{
		byte* place = (byte*)Module1.@new((uint)size);
		for (int index = 0; index < size; index++)
		{
			place[index] = 0;
		}
		return place;
	}

	// Points the 24-byte vector at count zeroed elements of size bytes, in room for capacity.
	internal static byte* SetVector(byte* vector, int size, int count, int capacity)
	{
		byte* first = capacity == 0 ? null : Zeroed(size * capacity);
		*(byte**)(vector + 12) = first;
		*(byte**)(vector + 16) = first + size * count;
		*(byte**)(vector + 20) = first + size * capacity;
		return first;
	}

	internal static byte* Vector(int size, int count, int capacity)
	{
		byte* vector = Zeroed(24);
		SetVector(vector, size, count, capacity);
		return vector;
	}

	internal static int[] Ints(byte* vector)
	{
		int[] values = new int[(*(byte**)(vector + 16) - *(byte**)(vector + 12)) / 4];
		Marshal.Copy((System.IntPtr)(*(byte**)(vector + 12)), values, 0, values.Length);
		return values;
	}

	internal static void SetText(void* place, string text)
	{
		Module1.dvk((std.r*)place, (sbyte*)Marshal.StringToHGlobalAnsi(text));
	}

	internal static string Text(void* place)
	{
		return new string(Module1.dvm((std.r*)place));
	}
}
