/*
 * Drives Module1's device selection, transfer open and close, programmer timer and quit handler
 * using raw records built with Native on Module1's heap. Records are read and written at fixed
 * byte offsets, and a vector's begin, end and capacity pointers sit 12, 16 and 20 bytes into its
 * 24-byte slot. Transfer outcomes are checked against temp paths: a fresh GUID name that does not
 * exist, and a temp file that does.
 */
using System;
using System.IO;
using Xunit;

public unsafe class DeviceTests
{
	/// <summary>
	/// The event vector's slot starts at offset 28, so its begin and end pointers land at offsets
	/// 40 and 44. Each element is 32 bytes, and the first element is returned so tests can compare
	/// pointers.
	/// </summary>
	private static byte* Events(byte* devices, int count)
	{
		byte* first = Native.SetVector(devices + 28, 32, count, count);
		for (int index = 0; index < count; index++)
		{
			Native.SetText(first + index * 32, "event");
		}
		return first;
	}

	private static bool Select(byte* devices, string name)
	{
		// The name is passed as a 28-byte text record of its own.
		byte* text = Native.Zeroed(28);
		Native.SetText(text, name);
		return Module1.SelectDevice((DratavioDevices*)devices, (std.r*)text);
	}

	[Fact]
	public void SelectDeviceTakesTheFirstMatchAndEmptiesTheEvents()
	{
		byte* devices = Native.Zeroed(52);
		// Three 100-byte name slots, where slots 1 and 2 both hold "JET3A", so a result of 1 shows
		// the earliest match wins.
		byte* first = Native.SetVector(devices + 4, 100, 3, 3);
		Native.SetText(first, "JET3");
		Native.SetText(first + 100, "JET3A");
		Native.SetText(first + 200, "JET3A");
		Events(devices, 2);
		Assert.True(Select(devices, "JET3A"));
		Assert.Equal(1, *(int*)devices);
		// On a match, both the begin and end pointers of the event vector become null.
		Assert.True(*(byte**)(devices + 40) == null && *(byte**)(devices + 44) == null);
		byte* events = Events(devices, 2);
		Assert.False(Select(devices, "JET4"));
		// With no match, -1 is stored and the events are kept: end is still first + 2 * 32 = first
		// + 64.
		Assert.Equal(-1, *(int*)devices);
		Assert.True(*(byte**)(devices + 40) == events && *(byte**)(devices + 44) == events + 64);
	}

	private static usb_phx.Device* Device(string path)
	{
		usb_phx.Device* device = (usb_phx.Device*)Native.Zeroed(28);
		// The bytes are pinned only for the call, and the appended "\0" ends the text.
		fixed (byte* text = System.Text.Encoding.ASCII.GetBytes(path + "\0"))
		{
			return Module1.ConstructUsbDevice(device, (sbyte*)text);
		}
	}

	[Fact]
	public void OpenTransferOpensAnExistingPathAndReportsAMissingOne()
	{
		// In this 84-byte record, byte 0 is a flag, offsets 4 and 8 hold handles and offset 80
		// holds an int that the asserts read.
		byte* transfer = Native.Zeroed(84);
		Assert.False(Module1.OpenTransfer((usb_phx.Transfer*)transfer, Device(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()))));
		Assert.Equal(2, *(int*)(transfer + 80));
		Assert.Equal(0, transfer[0]);
		string file = Path.GetTempFileName();
		usb_phx.Device* device = Device(file);
		// Opening an existing file sets byte 0 to 1 and clears the int at offset 80.
		Assert.True(Module1.OpenTransfer((usb_phx.Transfer*)transfer, device));
		Assert.Equal(1, transfer[0]);
		Assert.Equal(0, *(int*)(transfer + 80));
		// These handles are saved so the test can check that reopening closed them.
		void* read = *(void**)(transfer + 4);
		void* write = *(void**)(transfer + 8);
		Assert.True(Module1.OpenTransfer((usb_phx.Transfer*)transfer, device));
		// The handles of the first open were closed before the second.
		Assert.Equal(0, Module1.CloseHandle(read));
		Assert.Equal(0, Module1.CloseHandle(write));
		read = *(void**)(transfer + 4);
		// The transfer record is closed through the USBTimerDevice cast. This closes the handles,
		// sets both handle fields to -1 and clears byte 0.
		Module1.CloseTimerDevice((USBTimerDevice*)transfer);
		Assert.Equal(0, Module1.CloseHandle(read));
		Assert.Equal(-1, *(int*)(transfer + 4));
		Assert.Equal(-1, *(int*)(transfer + 8));
		Assert.Equal(0, transfer[0]);
		// Closing an already closed record leaves the handle field at -1.
		Module1.CloseTimerDevice((USBTimerDevice*)transfer);
		Assert.Equal(-1, *(int*)(transfer + 4));
		File.Delete(file);
	}

	[Fact]
	public void ProgrammerTimerConnectsOnceTheDeviceIsThere()
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		USBProgrammerDialog dialog = default;
		// With no device set, the tick leaves the int at offset 80 at 0.
		Module1.OnProgrammerTimer(&dialog, null);
		Assert.Equal(0, *(int*)((byte*)&dialog.transfer + 80));
		dialog.device.device = Device(path);
		// When the device's path is missing, the tick's open attempt records 2 at offset 80.
		Module1.OnProgrammerTimer(&dialog, null);
		Assert.Equal(2, *(int*)((byte*)&dialog.transfer + 80));
		File.WriteAllText(path, "");
		// Once the file exists, the next tick opens it and sets the flag byte.
		Module1.OnProgrammerTimer(&dialog, null);
		Assert.Equal(1, *(byte*)&dialog.transfer);
		Module1.CloseTimerDevice((USBTimerDevice*)&dialog.transfer);
		File.Delete(path);
	}

	[Fact]
	public void OnQuitClosesTheFrame()
	{
		wxWindowBase frame = default;
		// OnQuit only needs the closed field, so a zeroed wxWindowBase is passed in as the frame.
		Module1.OnQuit((MainFrame*)&frame, null);
		Assert.True(frame.closed);
	}
}
