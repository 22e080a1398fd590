/*
 * Checks wxString reference counting and the shared empty string, the ios_base flag setters,
 * handler connect and disconnect, and logic_error's message text.
 */
using Xunit;

public unsafe class StubTests
{
	[Fact]
	public void WxStringsAreCountedAndTheEmptyStringIsKept()
	{
		wxString text;
		fixed (char* characters = "abc")
		{
			Module1.InitWxString(&text, characters);
		}
		char* data = *(char**)&text;
		// The string's characters come right after a 12-byte header that holds nRefs.
		wxStringData* header = (wxStringData*)((byte*)data - 12);
		Assert.Equal("abc", new string(data));
		Assert.Equal(1, header->nRefs);
		header->nRefs = 2;
		// With nRefs raised to 2, cud lowers it to 1, so each call drops one reference.
		Module1.cud(&text);
		Assert.Equal(1, header->nRefs);
		Module1.cud(&text);
		wxString empty;
		// cuc points the string at wxEmptyString, and cud leaves it there; that shared header
		// keeps nRefs at -1.
		Module1.cuc(&empty);
		Module1.cud(&empty);
		Assert.True(*(char**)&empty == Module1.wxEmptyString);
		Assert.Equal(-1, ((wxStringData*)((byte*)Module1.wxEmptyString - 12))->nRefs);
		Assert.Equal("", new string(Module1.wxEmptyString));
	}

	[Fact]
	public void HexSetsTheHexBaseAloneAndSkipWsAddsSkipws()
	{
		// dec is 0x200, hex 0x800, oct 0x400; 0x10 is a flag outside the base field.
		std.ios_base stream = new std.ios_base { flags = 0x210 };
		Module1.Hex(&stream);
		// Hex turns 0x210 into 0x810: the dec bit is cleared and the 0x10 bit is kept. SkipWs then
		// adds 0x1.
		Assert.Equal(0x810, stream.flags);
		Module1.SkipWs(&stream);
		Assert.Equal(0x811, stream.flags);
	}

	[Fact]
	public void DisconnectFindsOnlyAConnectedHandler()
	{
		wxEvtHandler handler;
		b.ba connected = new b.ba { pointer = 7 };
		// Only the pointer-7 value is connected for id 10100. A pointer-8 disconnect fails, and
		// after pointer 7 is removed, a second disconnect fails as well.
		Module1.dav(&handler, 10100, connected, null, null);
		Assert.False(Module1.daw(&handler, 10100, new b.ba { pointer = 8 }, null, null));
		Assert.True(Module1.daw(&handler, 10100, connected, null, null));
		Assert.False(Module1.daw(&handler, 10100, connected, null, null));
	}

	[Fact]
	public void LogicErrorGivesItsMessage()
	{
		byte* error = Native.Zeroed(40);
		// The message's text record starts 12 bytes into the 40-byte error record.
		Native.SetText(error + 12, "vector too long");
		Assert.Equal("vector too long", new string(Module1.LogicErrorWhat((std.logic_error*)error)));
	}
}
