/*
 * Exercises Module1's container routines on raw native memory laid out as the vectors expect, with
 * the first element pointer at offset 12, the last at 16 and the end of storage at 20. Each test
 * builds its inputs through Native helpers, runs one assign, copy or destroy routine, then reads
 * the bytes back. The checks confirm both the copied values and the pointer bookkeeping, so they
 * show whether storage was kept, shrunk or reallocated.
 */
using Xunit;

public unsafe class ContainerTests
{
	/// <summary>
	/// Builds a vector of count elements of size bytes and fills its storage with consecutive ints
	/// from start, so that 5 sixteen-byte regions hold 0 to 19.
	/// </summary>
	private static byte* Numbered(int size, int count, int start)
	{
		byte* vector = Native.Vector(size, count, count);
		for (int index = 0; index < size * count / 4; index++)
		{
			((int*)*(byte**)(vector + 12))[index] = start + index;
		}
		return vector;
	}

	[Fact]
	public void AssignRegionVectorEmptiesShrinksGrowsAndReallocates()
	{
		// The target has capacity for 8 regions (128 bytes) but holds 3, so assigning 5 must reuse
		// the same storage.
		byte* target = Native.Vector(16, 3, 8);
		byte* storage = *(byte**)(target + 12);
		byte* five = Numbered(16, 5, 0);
		Module1.AssignRegionVector((std.fl*)target, (std.fl*)five);
		Assert.Equal(Native.Ints(five), Native.Ints(target));
		Assert.True(storage == *(byte**)(target + 12));
		// Shrinking to 2 keeps the block, and the end pointer stays 128 bytes past the start.
		byte* two = Numbered(16, 2, 100);
		Module1.AssignRegionVector((std.fl*)target, (std.fl*)two);
		Assert.Equal(Native.Ints(two), Native.Ints(target));
		Assert.True(storage + 128 == *(byte**)(target + 20));
		// Nine regions exceed capacity 8, so a new block is allocated holding exactly nine, which
		// makes last equal end.
		byte* nine = Numbered(16, 9, 200);
		Module1.AssignRegionVector((std.fl*)target, (std.fl*)nine);
		Assert.Equal(Native.Ints(nine), Native.Ints(target));
		Assert.True(*(byte**)(target + 16) == *(byte**)(target + 20));
		// An empty source frees the block and leaves null pointers.
		Module1.AssignRegionVector((std.fl*)target, (std.fl*)Native.Vector(16, 0, 0));
		Assert.True(*(byte**)(target + 12) == null && *(byte**)(target + 20) == null);
	}

	[Fact]
	public void IntervalsAreCopiedWithTheirRegionsAndDestroyed()
	{
		// Each 88-byte interval gets marker bytes at 4, 56 and 60, plus a region vector at 64:
		// interval 0 has one region (0 to 3) and interval 1 has two (10 to 17).
		byte* source = Native.Zeroed(176);
		for (int interval = 0; interval < 2; interval++)
		{
			byte* fields = source + interval * 88;
			fields[4] = (byte)(interval + 1);
			*(int*)(fields + 56) = 1000 + interval;
			fields[60] = 9;
			Module1.AssignRegionVector((std.fl*)(fields + 64), (std.fl*)Numbered(16, interval + 1, interval * 10));
		}
		byte* vector = Native.Vector(88, 2, 2);
		byte* dest = *(byte**)(vector + 12);
		Assert.True(dest + 176 == (byte*)Module1.CopyIntervals((JF3Interval*)source, (JF3Interval*)(source + 176), (JF3Interval*)dest));
		// A constructed interval starts from raw storage whose old bytes are not a region vector.
		byte* raw = (byte*)Module1.@new(88);
		for (int index = 0; index < 88; index++)
		{
			raw[index] = 0xCD;
		}
		Module1.ConstructInterval(null, (JF3Interval*)raw, (JF3Interval*)(source + 88));
		foreach (byte* copy in new[] { dest + 88, raw })
		{
			Assert.Equal(2, copy[4]);
			Assert.Equal(1001, *(int*)(copy + 56));
			Assert.Equal(9, copy[60]);
			Assert.Equal(Native.Ints(source + 152), Native.Ints(copy + 64));
			// The region storage at 76 must differ from the source's, which shows the regions were
			// deep-copied and not shared.
			Assert.True(*(byte**)(copy + 76) != *(byte**)(source + 164));
		}
		Assert.Equal(new[] { 0, 1, 2, 3 }, Native.Ints(dest + 64));
		// Destroying the intervals must null each region pointer, at 76 and 88 + 76.
		Module1.DestroyIntervals((std.fi*)vector, (JF3Interval*)dest, (JF3Interval*)(dest + 176));
		Assert.True(*(byte**)(dest + 76) == null && *(byte**)(dest + 164) == null);
		Module1.ClearIntervalVector((std.fi*)vector);
		Assert.True(*(byte**)(vector + 12) == null);
	}

	/// <summary>
	/// Attribute strings alternate name and value at 28-byte steps, so each 56-byte attribute is
	/// one name and value pair.
	/// </summary>
	private static void SetTag(byte* tag, string name, params string[] attributes)
	{
		Native.SetText(tag, name);
		byte* attribute = Native.SetVector(tag + 60, 56, attributes.Length / 2, attributes.Length / 2);
		for (int index = 0; index < attributes.Length; index++)
		{
			Native.SetText(attribute + index * 28, attributes[index]);
		}
	}

	private static string Find(byte* tag, string name)
	{
		byte* key = Native.Zeroed(28);
		byte* data = Native.Zeroed(28);
		Native.SetText(key, name);
		Native.SetText(data, "unchanged");
		bool found = Module1.GetAttrib((XML_Tag*)tag, (std.r*)key, (std.r*)data);
		// Data keeps "unchanged" exactly when GetAttrib reports no match.
		Assert.Equal(found, Native.Text(data) != "unchanged");
		return Native.Text(data);
	}

	[Fact]
	public void TagsAreCopiedWithAttributesAndChildTagsAndFound()
	{
		byte* source = Native.Vector(108, 1, 1);
		byte* tag = *(byte**)(source + 12);
		SetTag(tag, "root", "a", "1", "b", "2", "a", "3");
		SetTag(Native.SetVector(tag + 84, 108, 1, 1), "child", "c", "4");
		byte* shorter = Native.Vector(108, 1, 1);
		SetTag(*(byte**)(shorter + 12), "other", "b", "5");
		byte* target = Native.Vector(108, 0, 0);
		// Copies into an empty vector, over a tag with more attributes, then with fewer.
		foreach (byte* from in new[] { source, shorter, source })
		{
			Module1.AssignTagVector((std.fo*)target, (std.fo*)from);
		}
		byte* copy = *(byte**)(target + 12);
		Assert.True(copy + 108 == *(byte**)(target + 16));
		Assert.Equal("root", Native.Text(copy));
		Assert.Equal(1, copy[56]);
		// The duplicate "a" returns "1", the first match.
		Assert.Equal("1", Find(copy, "a"));
		Assert.Equal("2", Find(copy, "b"));
		Assert.Equal("unchanged", Find(copy, "x"));
		Assert.True(*(byte**)(copy + 72) != *(byte**)(tag + 72));
		byte* child = *(byte**)(copy + 96);
		Assert.Equal("child", Native.Text(child));
		Assert.Equal("4", Find(child, "c"));
		// Assigning the one-attribute tag again must drop "a" and empty the child tag vector at
		// 84, whose first pointer at 96 becomes null.
		Module1.AssignTagVector((std.fo*)target, (std.fo*)shorter);
		Assert.Equal("5", Find(copy, "b"));
		Assert.Equal("unchanged", Find(copy, "a"));
		Assert.True(*(byte**)(copy + 96) == null);
	}

	[Fact]
	public void AssignByteVectorEmptiesShortensLengthensAndReallocates()
	{
		// Capacity 12 bytes with 4 used: 8 fits in place, shrinking to 4 keeps the end at 12, and
		// 16 forces reallocation.
		byte* target = Native.Vector(1, 4, 12);
		byte* storage = *(byte**)(target + 12);
		byte* eight = Numbered(1, 8, 0);
		Module1.AssignByteVector((std.fj*)target, (std.fj*)eight);
		Assert.Equal(Native.Ints(eight), Native.Ints(target));
		Assert.True(storage == *(byte**)(target + 12));
		byte* four = Numbered(1, 4, 50);
		Module1.AssignByteVector((std.fj*)target, (std.fj*)four);
		Assert.Equal(Native.Ints(four), Native.Ints(target));
		Assert.True(storage + 12 == *(byte**)(target + 20));
		byte* sixteen = Numbered(1, 16, 90);
		Module1.AssignByteVector((std.fj*)target, (std.fj*)sixteen);
		Assert.Equal(Native.Ints(sixteen), Native.Ints(target));
		Module1.AssignByteVector((std.fj*)target, (std.fj*)Native.Vector(1, 0, 0));
		Assert.True(*(byte**)(target + 12) == null && *(byte**)(target + 16) == null);
	}
}
