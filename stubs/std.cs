// Stand-in for the parts of MSVC's C++ standard library that Module1 uses: std::string, the
// format flags of ios_base, logic_error, and the vector, allocator, proxy, iterator-tag, list and
// tree types, which Module1 only points at and reads or writes at its own offsets.
using System.Runtime.InteropServices;

namespace std
{
	// A 28-byte string. Its first 4 bytes point at the NUL-terminated text on the heap, or are
	// zero for an empty string, so 28 zero bytes are a valid empty string.
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	internal struct r
	{
	}

	internal struct ios_base
	{
		internal int flags;
	}

	// Its message, an r, sits at offset 12.
	internal struct logic_error
	{
	}

	internal struct ff
	{
	}

	internal struct fi
	{
	}

	internal struct fj
	{
	}

	internal struct fl
	{
	}

	internal struct fo
	{
	}

	internal struct fq
	{
	}

	internal struct fs
	{
	}

	internal struct ft
	{
	}

	internal struct fu
	{
	}

	internal struct fv
	{
	}

	internal struct fw
	{
	}

	internal struct fx
	{
	}

	internal struct fy
	{
	}

	internal struct gb
	{
	}

	internal struct gc
	{
	}

	internal struct gd
	{
	}

	internal struct ge
	{
	}

	internal struct gf
	{
	}

	internal struct gg
	{
	}

	internal struct gh
	{
	}

	internal struct gi
	{
	}

	internal struct hq
	{
	}

	internal struct hx
	{
	}

	internal struct hz
	{
	}

	internal struct ij
	{
	}

	internal struct ik
	{
	}

	internal struct il
	{
		internal struct _Node
		{
		}
	}

	internal struct im
	{
	}

	internal struct it
	{
	}

	internal struct iu
	{
	}

	internal struct iv
	{
		internal struct _Node
		{
		}
	}

	internal struct iw
	{
	}

	internal struct random_access_iterator_tag
	{
	}

	internal struct forward_iterator_tag
	{
	}

	internal struct _Nonscalar_ptr_iterator_tag
	{
	}

	internal struct _Range_checked_iterator_tag
	{
	}
}

internal partial class Module1
{
	internal static unsafe std.r* dvk(std.r* self, sbyte* text)
	{
		*(sbyte**)self = CopyText(text);
		return self;
	}

	internal static unsafe std.r* exq(std.r* self, std.r* source)
	{
		// The copy is made before the old text is freed, so assigning a string to itself keeps it.
		sbyte* text = *(sbyte**)source == null ? null : CopyText(*(sbyte**)source);
		free(*(void**)self);
		*(sbyte**)self = text;
		return self;
	}

	internal static unsafe int exr(std.r* self, std.r* other)
	{
		// Compares as unsigned bytes up to the first difference, as strcmp does.
		byte* left = (byte*)dvm(self);
		byte* right = (byte*)dvm(other);
		while (*left != 0 && *left == *right)
		{
			left++;
			right++;
		}
		return *left - *right;
	}

	internal static unsafe sbyte* dvm(std.r* self)
	{
		// An empty string has a null pointer, whose first byte is itself the terminating NUL.
		sbyte* text = *(sbyte**)self;
		return text != null ? text : (sbyte*)self;
	}

	internal static unsafe void dvl(std.r* self)
	{
		free(*(void**)self);
		*(sbyte**)self = null;
	}

	private static unsafe sbyte* CopyText(sbyte* text)
	{
		uint length = 0u;
		while (text[length] != 0)
		{
			length++;
		}
		sbyte* copy = (sbyte*)@new(length + 1u);
		memmove_s(copy, length + 1u, text, length + 1u);
		return copy;
	}

	internal static unsafe int fba(std.ios_base* self, int flags)
	{
		int old = self->flags;
		self->flags = old | flags;
		return old;
	}

	internal static unsafe int fba(std.ios_base* self, int flags, int mask)
	{
		int old = self->flags;
		self->flags = (old & ~mask) | (flags & mask);
		return old;
	}
}
