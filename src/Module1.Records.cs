/*
 * Copies, fills, allocates and frees native containers addressed by raw byte offsets, and opens or
 * closes pairs of USB handles. Each container keeps its allocator at offset 8 and three element
 * pointers: first at 12, last at 16 and end of capacity at 20. Elements are fixed-size records of
 * 16 (JF3Region), 56 (XML_Attrib), 32 (Event), 100 (Device) or 108 (XML_Tag) bytes. Assign methods
 * pick one of three paths by comparing the source count with the target's size and capacity, then
 * call the Copy, Allocate, Clear and Destroy helpers. The transfer and timer objects keep an open
 * flag at byte 0, a read handle at 4 and a write handle at 8.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Standard Win32 CreateFileA values: the generic-read and generic-write access bits,
	/// read-plus-write sharing (1 | 2) and the open-existing creation mode.
	/// </summary>
	private const uint AccessGenericRead = 0x80000000u;
	private const uint AccessGenericWrite = 0x40000000u;
	private const uint ShareReadWrite = 3u;
	private const uint OpenExisting = 3u;

	/// <summary>
	/// The interval is copied field by field, not as a block: four 16-byte blocks, then a region
	/// vector at offset 64, which is assigned rather than copied bitwise because it owns heap
	/// storage.
	/// </summary>
	internal static unsafe JF3Interval* CopyInterval(JF3Interval* target, JF3Interval* source)
	{
		byte* to = (byte*)target;
		byte* from = (byte*)source;
		// Only bytes 4, 8–11 and 12 of each block are copied; the other bytes of the target block
		// keep their old values.
		for (int block = 0; block < 64; block += 16)
		{
			to[block + 4] = from[block + 4];
			*(int*)(to + block + 8) = *(int*)(from + block + 8);
			to[block + 12] = from[block + 12];
		}
		AssignRegionVector((std.fl*)(to + 64), (std.fl*)(from + 64));
		return target;
	}

	/// <summary>
	/// Returns target so calls can be chained; self-assignment is skipped, because the in-place
	/// paths would otherwise read storage they are overwriting or freeing.
	/// </summary>
	internal static unsafe std.fl* AssignRegionVector(std.fl* target, std.fl* source)
	{
		if (target != source)
		{
			byte* to = (byte*)target;
			byte* from = (byte*)source;
			JF3Region* sourceFirst = *(JF3Region**)(from + 12);
			JF3Region* sourceLast = *(JF3Region**)(from + 16);
			// Each JF3Region is 16 bytes, so the byte distance is shifted right by 4: an 80-byte
			// span gives 5 regions.
			int count = (int)((byte*)sourceLast - (byte*)sourceFirst) >> 4;
			if (count == 0)
			{
				ClearRegionVector(target);
			}
			else
			{
				JF3Region* first = *(JF3Region**)(to + 12);
				int size = (int)(*(byte**)(to + 16) - (byte*)first) >> 4;
				// Enough live elements: overwrite the first count slots and move last back, which
				// shrinks a longer target without any per-element cleanup.
				if ((uint)count <= (uint)size)
				{
					CopyRegions(sourceFirst, sourceLast, first, default, default, default);
					*(JF3Region**)(to + 16) = (JF3Region*)((byte*)first + count * 16);
				}
				else
				{
					// A null first means no storage at all, so capacity counts as 0 and the code
					// falls through to reallocation.
					int capacity = first == null ? 0 : (int)(*(byte**)(to + 20) - (byte*)first) >> 4;
					if ((uint)count <= (uint)capacity)
					{
						// Fits in capacity but not in size: the first size regions overwrite live
						// slots and the rest are appended from last. With 5 source regions, size 3
						// and capacity 8, 3 are overwritten, middle is sourceFirst + 48 and 2 are
						// appended, leaving last at first + 80.
						JF3Region* middle = (JF3Region*)((byte*)sourceFirst + size * 16);
						CopyRegions(sourceFirst, middle, first, default, default, default);
						*(JF3Region**)(to + 16) = CopyRegions(middle, sourceLast, *(JF3Region**)(to + 16), default, default, default);
					}
					else
					{
						// Too big for the current block: it is freed and a block of exactly count
						// regions is allocated; if allocation reports failure, last is left as
						// AllocateRegionVector set it.
						if (first != null)
						{
							delete(first);
						}
						if (AllocateRegionVector(target, (uint)count))
						{
							*(JF3Region**)(to + 16) = CopyRegions(sourceFirst, sourceLast, *(JF3Region**)(to + 12), default, default, default);
						}
					}
				}
			}
		}
		return target;
	}

	/// <summary>
	/// A null place does nothing; otherwise the value is copy-constructed into raw storage.
	/// </summary>
	internal static unsafe void ConstructInterval(std.ft* allocator, JF3Interval* place, JF3Interval* value)
	{
		if (place != null)
		{
			CopyConstructInterval(place, value);
		}
	}

	/// <summary>
	/// Walks from last back to first in 56-byte steps and passes the fields at offsets 0 and 28 to
	/// exq. dest is one past the end of the destination, and the start of the written range is
	/// returned. Going backward lets the destination overlap the source further along.
	/// </summary>
	internal static unsafe XML_Attrib* CopyAttribsBackward(XML_Attrib* first, XML_Attrib* last, XML_Attrib* dest, std.random_access_iterator_tag iteratorCategory, std._Nonscalar_ptr_iterator_tag pointerCategory, std._Range_checked_iterator_tag rangeChecked)
	{
		byte* source = (byte*)last;
		byte* target = (byte*)dest;
		while (source != (byte*)first)
		{
			source -= 56;
			target -= 56;
			exq((std.r*)target, (std.r*)source);
			exq((std.r*)(target + 28), (std.r*)(source + 28));
		}
		return (XML_Attrib*)target;
	}

	/// <summary>
	/// Copies the 16-byte region as four ints into place; a null place is ignored.
	/// </summary>
	internal static unsafe void ConstructRegion(std.gb* allocator, JF3Region* place, JF3Region* value)
	{
		if (place != null)
		{
			int* target = (int*)place;
			int* source = (int*)value;
			target[0] = source[0];
			target[1] = source[1];
			target[2] = source[2];
			target[3] = source[3];
		}
	}

	/// <summary>
	/// Forward copy of 16-byte regions that returns the destination end; the pointer test needs
	/// last - first to be a multiple of 16, or the loop runs past last.
	/// </summary>
	internal static unsafe JF3Region* CopyRegions(JF3Region* first, JF3Region* last, JF3Region* dest, std.random_access_iterator_tag iteratorCategory, std._Nonscalar_ptr_iterator_tag pointerCategory, std._Range_checked_iterator_tag rangeChecked)
	{
		int* source = (int*)first;
		int* target = (int*)dest;
		while (source != (int*)last)
		{
			target[0] = source[0];
			target[1] = source[1];
			target[2] = source[2];
			target[3] = source[3];
			source += 4;
			target += 4;
		}
		return (JF3Region*)target;
	}

	internal static unsafe void DestroyEvent(DratavioDevices.Event* deviceEvent)
	{
		dvl((std.r*)deviceEvent);
	}

	internal static unsafe void FreeCharBuffer(wxCharBuffer* buffer)
	{
		free(*(void**)buffer);
	}

	/// <summary>
	/// Every 16-byte slot in [first, last) gets the four ints of *value; an empty range writes
	/// nothing.
	/// </summary>
	internal static unsafe void FillRegions(JF3Region* first, JF3Region* last, JF3Region* value)
	{
		int* source = (int*)value;
		for (int* target = (int*)first; target != (int*)last; target += 4)
		{
			target[0] = source[0];
			target[1] = source[1];
			target[2] = source[2];
			target[3] = source[3];
		}
	}

	/// <summary>
	/// dest marks the end of the destination; copying the last element first suits overlapping
	/// moves toward higher addresses. The returned pointer is the start of the written range.
	/// </summary>
	internal static unsafe JF3Region* CopyRegionsBackward(JF3Region* first, JF3Region* last, JF3Region* dest, std.random_access_iterator_tag iteratorCategory, std._Nonscalar_ptr_iterator_tag pointerCategory, std._Range_checked_iterator_tag rangeChecked)
	{
		int* source = (int*)last;
		int* target = (int*)dest;
		while (source != (int*)first)
		{
			source -= 4;
			target -= 4;
			target[0] = source[0];
			target[1] = source[1];
			target[2] = source[2];
			target[3] = source[3];
		}
		return (JF3Region*)target;
	}

	/// <summary>
	/// Scans for the terminating zero to get the length; a null text gives length 0, and that
	/// length is passed as both size arguments to ezq.
	/// </summary>
	internal static unsafe wxString* InitWxString(wxString* target, char* text)
	{
		uint length = 0u;
		if (text != null)
		{
			char* end = text;
			while (*end != '\0')
			{
				end++;
			}
			length = (uint)(end - text);
		}
		ezq((wxStringBase*)target, length, text, length);
		return target;
	}

	internal static unsafe void OnQuit(MainFrame* frame, wxCommandEvent* commandEvent)
	{
		eyy((wxWindowBase*)frame, true);
	}

	internal static unsafe void DestroyApp(App* app)
	{
		ezu((wxApp*)app);
	}

	internal static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
	{
		return wxEntry(hInstance, hPrevInstance, lpCmdLine, nCmdShow);
	}

	internal static unsafe void FreeTagProxy(std.fw* proxy)
	{
		delete(*(void**)proxy);
	}

	internal static unsafe void FreeAttribProxy(std.fy* proxy)
	{
		delete(*(void**)proxy);
	}

	/// <summary>
	/// The three pointers are zeroed before anything else, so a zero request leaves an empty,
	/// storage-free vector and returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AllocateTagVector(std.fo* vector, uint capacity)
	{
		byte* fields = (byte*)vector;
		*(int*)(fields + 12) = 0;
		*(int*)(fields + 16) = 0;
		*(int*)(fields + 20) = 0;
		if (capacity == 0u)
		{
			return false;
		}
		// Requests above this count go to ThrowTagVectorTooLong instead of allocating. Otherwise
		// last equals first, so the vector starts empty, and end sits capacity × 108 bytes on: 324
		// bytes for 3 tags.
		if (39768215u < capacity)
		{
			ThrowTagVectorTooLong();
		}
		XML_Tag* storage = AllocateTags((std.fv*)(fields + 8), capacity);
		*(XML_Tag**)(fields + 12) = storage;
		*(XML_Tag**)(fields + 16) = storage;
		*(XML_Tag**)(fields + 20) = (XML_Tag*)((byte*)storage + (int)capacity * 108);
		return true;
	}

	/// <summary>
	/// Destroys the live tags before freeing the block and then zeroes all three pointers, so
	/// calling it again is harmless.
	/// </summary>
	internal static unsafe void ClearTagVector(std.fo* vector)
	{
		byte* fields = (byte*)vector;
		XML_Tag* first = *(XML_Tag**)(fields + 12);
		if (first != null)
		{
			DestroyTags(vector, first, *(XML_Tag**)(fields + 16));
			delete(*(void**)(fields + 12));
		}
		*(int*)(fields + 12) = 0;
		*(int*)(fields + 16) = 0;
		*(int*)(fields + 20) = 0;
	}

	/// <summary>
	/// Same pattern as AllocateTagVector, with 56-byte attributes and its own maximum count.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AllocateAttribVector(std.fq* vector, uint capacity)
	{
		byte* fields = (byte*)vector;
		*(int*)(fields + 12) = 0;
		*(int*)(fields + 16) = 0;
		*(int*)(fields + 20) = 0;
		if (capacity == 0u)
		{
			return false;
		}
		if (76695844u < capacity)
		{
			ThrowAttribVectorTooLong();
		}
		XML_Attrib* storage = AllocateAttribs((std.fx*)(fields + 8), capacity);
		*(XML_Attrib**)(fields + 12) = storage;
		*(XML_Attrib**)(fields + 16) = storage;
		*(XML_Attrib**)(fields + 20) = (XML_Attrib*)((byte*)storage + (int)capacity * 56);
		return true;
	}

	/// <summary>
	/// Calls DestroyTag on every 108-byte tag in [first, last); it frees no storage, so the caller
	/// must still release the block.
	/// </summary>
	internal static unsafe void DestroyTags(std.fo* vector, XML_Tag* first, XML_Tag* last)
	{
		for (XML_Tag* tag = first; tag != last; tag = (XML_Tag*)((byte*)tag + 108))
		{
			DestroyTag(tag);
		}
	}

	internal static unsafe void DeallocateTags(std.fv* allocator, XML_Tag* storage, uint count)
	{
		delete(storage);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SelectDevice(DratavioDevices* devices, std.r* deviceName)
	{
		// The selected index at offset 0 becomes -1 first, so a search without a match leaves no
		// device selected; the device list starts at offset 4.
		byte* fields = (byte*)devices;
		*(int*)fields = -1;
		byte* list = fields + 4;
		// Device records are 100 bytes, so a 300-byte span between first and last holds 3 names to
		// compare.
		uint count = (uint)((*(int*)(list + 16) - *(int*)(list + 12)) / 100);
		for (uint index = 0u; index < count; index++)
		{
			std.r* name = (std.r*)(*(byte**)(list + 12) + index * 100);
			// The first matching name wins, so with duplicate names the lowest index is selected,
			// and ClearDeviceEvents runs only on a match.
			if (exr(name, deviceName) == 0)
			{
				*(int*)fields = (int)index;
				ClearDeviceEvents(devices);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Copies 32-byte events forward, handing the field at offset 0 to exq and copying the byte at
	/// 28 directly, and returns the destination end.
	/// </summary>
	internal static unsafe DratavioDevices.Event* CopyEvents(DratavioDevices.Event* first, DratavioDevices.Event* last, DratavioDevices.Event* dest)
	{
		byte* source = (byte*)first;
		byte* target = (byte*)dest;
		while (source != (byte*)last)
		{
			exq((std.r*)target, (std.r*)source);
			target[28] = source[28];
			source += 32;
			target += 32;
		}
		return (DratavioDevices.Event*)target;
	}

	internal static unsafe DratavioDevices.Event* CopyEventsBackward(DratavioDevices.Event* first, DratavioDevices.Event* last, DratavioDevices.Event* dest)
	{
		byte* source = (byte*)last;
		byte* target = (byte*)dest;
		while (source != (byte*)first)
		{
			source -= 32;
			target -= 32;
			exq((std.r*)target, (std.r*)source);
			target[28] = source[28];
		}
		return (DratavioDevices.Event*)target;
	}

	/// <summary>
	/// Writes the fields of *value into every 100-byte device: three go through exq at offsets 0,
	/// 28 and 72, and four ints at 56–68 are copied directly.
	/// </summary>
	internal static unsafe void FillDevices(DratavioDevices.Device* first, DratavioDevices.Device* last, DratavioDevices.Device* value)
	{
		byte* source = (byte*)value;
		for (byte* device = (byte*)first; device != (byte*)last; device += 100)
		{
			exq((std.r*)device, (std.r*)source);
			exq((std.r*)(device + 28), (std.r*)(source + 28));
			*(int*)(device + 56) = *(int*)(source + 56);
			*(int*)(device + 60) = *(int*)(source + 60);
			*(int*)(device + 64) = *(int*)(source + 64);
			*(int*)(device + 68) = *(int*)(source + 68);
			exq((std.r*)(device + 72), (std.r*)(source + 72));
		}
	}

	internal static unsafe void ConstructDevice(std.gh* allocator, DratavioDevices.Device* place, DratavioDevices.Device* value)
	{
		if (place != null)
		{
			CopyConstructDevice(place, value);
		}
	}

	/// <summary>
	/// Backward copy of 100-byte devices with the same per-field steps as FillDevices; it returns
	/// the start of the written destination range.
	/// </summary>
	internal static unsafe DratavioDevices.Device* CopyDevicesBackward(DratavioDevices.Device* first, DratavioDevices.Device* last, DratavioDevices.Device* dest, std.forward_iterator_tag iteratorCategory, std._Nonscalar_ptr_iterator_tag pointerCategory, std._Range_checked_iterator_tag rangeChecked)
	{
		byte* source = (byte*)last;
		byte* target = (byte*)dest;
		while (source != (byte*)first)
		{
			source -= 100;
			target -= 100;
			exq((std.r*)target, (std.r*)source);
			exq((std.r*)(target + 28), (std.r*)(source + 28));
			*(int*)(target + 56) = *(int*)(source + 56);
			*(int*)(target + 60) = *(int*)(source + 60);
			*(int*)(target + 64) = *(int*)(source + 64);
			*(int*)(target + 68) = *(int*)(source + 68);
			exq((std.r*)(target + 72), (std.r*)(source + 72));
		}
		return (DratavioDevices.Device*)target;
	}

	internal static unsafe void ProgramPanelClear(ProgramPanel* panel)
	{
	}

	internal static unsafe void ProgramPanelUpdate(ProgramPanel* panel, std.fj* message, [MarshalAs(UnmanagedType.U1)] bool pgm, [MarshalAs(UnmanagedType.U1)] bool rtc)
	{
	}

	internal static unsafe void ProgramPanelFromMessage(ProgramPanel* panel, std.fj* message)
	{
	}

	internal static unsafe void ProgramPanelToMessage(ProgramPanel* panel, std.fj* message)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ProgramPanelValidate(ProgramPanel* panel, std.r* errorString)
	{
		return false;
	}

	internal static unsafe void ProgramPanelSetPanels(ProgramPanel* panel, wxWindow* sequencePanel, wxWindow* timePanel)
	{
	}

	internal static unsafe wxWindow* ProgramPanelGetWindow(ProgramPanel* panel)
	{
		return null;
	}

	internal static unsafe void ProgramPanelDestroy(ProgramPanel* panel)
	{
		del((ProgramPanelBase*)panel);
	}

	internal static unsafe void ProgramPanelSave(ProgramPanel* panel, XML_Tag* parent)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ProgramPanelLoad(ProgramPanel* panel, XML_Tag* parent)
	{
		return false;
	}

	internal static unsafe void FreeByteProxy(std.hq* proxy)
	{
		delete(*(void**)proxy);
	}

	/// <summary>
	/// Unlike the tag and attribute versions it has no upper limit check; the end pointer is
	/// storage + capacity because elements are single bytes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AllocateByteVector(std.fj* vector, uint capacity)
	{
		byte* fields = (byte*)vector;
		*(int*)(fields + 12) = 0;
		*(int*)(fields + 16) = 0;
		*(int*)(fields + 20) = 0;
		if (capacity == 0u)
		{
			return false;
		}
		byte* storage = AllocateBytes((std.gc*)(fields + 8), capacity);
		*(byte**)(fields + 12) = storage;
		*(byte**)(fields + 16) = storage;
		*(byte**)(fields + 20) = storage + capacity;
		return true;
	}

	internal static unsafe void Jet3FromMessage(ProgramPanelJET3* panel, std.fj* message)
	{
	}

	internal static unsafe void Jet3ToMessage(ProgramPanelJET3* panel, std.fj* message)
	{
	}

	/// <summary>
	/// Passes the pointer stored at offset 364 of the panel, together with the error string, to
	/// ValidateJet3Settings and returns its result.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Jet3Validate(ProgramPanelJET3* panel, std.r* errorString)
	{
		return ValidateJet3Settings(*(void**)((byte*)panel + 364), errorString);
	}

	/// <summary>
	/// memmove_s tolerates overlapping ranges. The end pointer dest + count is returned even when
	/// nothing is copied.
	/// </summary>
	internal static unsafe byte* CopyBytes(byte* first, byte* last, byte* dest)
	{
		int count = (int)(last - first);
		byte* end = dest + count;
		if (count > 0)
		{
			memmove_s(dest, (uint)count, first, (uint)count);
		}
		return end;
	}

	internal static unsafe void Jet3aFromMessage(ProgramPanelJET3A* panel, std.fj* message)
	{
	}

	internal static unsafe void Jet3aToMessage(ProgramPanelJET3A* panel, std.fj* message)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Jet3aValidate(ProgramPanelJET3A* panel, std.r* errorString)
	{
		return true;
	}

	internal static unsafe std.ios_base* Hex(std.ios_base* iosBase)
	{
		fba(iosBase, 2048, 3584);
		return iosBase;
	}

	internal static unsafe usb_phx.Device* ConstructUsbDevice(usb_phx.Device* device, sbyte* path)
	{
		dvk((std.r*)device, path);
		return device;
	}

	/// <summary>
	/// Any handles already open are closed and set to -1 first, so the transfer can be reopened.
	/// The write handle is opened before the read handle, and the open flag is set only if both
	/// succeed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool OpenTransfer(usb_phx.Transfer* transfer, usb_phx.Device* device)
	{
		byte* fields = (byte*)transfer;
		if (*fields != 0)
		{
			CloseHandle(*(void**)(fields + 8));
			CloseHandle(*(void**)(fields + 4));
			*(int*)(fields + 4) = -1;
			*(int*)(fields + 8) = -1;
		}
		*fields = 0;
		*(void**)(fields + 8) = CreateFileA(dvm((std.r*)device), AccessGenericWrite, ShareReadWrite, null, OpenExisting, 0u, null);
		// The last error is saved at offset 80 even when it is zero, so that field always holds
		// the outcome of the latest attempt.
		uint error = GetLastError();
		*(int*)(fields + 80) = (int)error;
		if (error != 0u)
		{
			return false;
		}
		*(void**)(fields + 4) = CreateFileA(dvm((std.r*)device), AccessGenericRead, ShareReadWrite, null, OpenExisting, 0u, null);
		error = GetLastError();
		*(int*)(fields + 80) = (int)error;
		if (error != 0u)
		{
			// The open flag stays clear, so the write handle is closed here, not by a later close.
			CloseHandle(*(void**)(fields + 8));
			*(int*)(fields + 8) = -1;
		}
		*fields = (byte)(error == 0u ? 1 : 0);
		return error == 0u;
	}

	/// <summary>
	/// Stores count copies of *value from target onward and returns target + count; with count 0 it
	/// writes nothing and returns target.
	/// </summary>
	internal static unsafe usb_phx.Device** FillDevicePointers(std.hx* allocator, usb_phx.Device** target, uint count, usb_phx.Device** value)
	{
		for (uint index = 0u; index < count; index++)
		{
			target[index] = *value;
		}
		return target + count;
	}

	internal static unsafe void DeallocateDevicePointers(std.hz* allocator, usb_phx.Device** storage, uint count)
	{
		delete(storage);
	}

	/// <summary>
	/// Copies whole pointers by byte length with an overlap-safe move and returns dest advanced by
	/// that length.
	/// </summary>
	internal static unsafe usb_phx.Device** CopyDevicePointers(std.hx* allocator, usb_phx.Device** first, usb_phx.Device** last, usb_phx.Device** dest)
	{
		uint byteCount = (uint)((byte*)last - (byte*)first);
		byte* end = (byte*)dest + byteCount;
		if (byteCount > 0u)
		{
			memmove_s(dest, byteCount, first, byteCount);
		}
		return (usb_phx.Device**)end;
	}

	/// <summary>
	/// dest is the end of the destination, so the block is moved to dest - byteCount and that start
	/// is returned, as backward copy helpers do.
	/// </summary>
	internal static unsafe usb_phx.Device** CopyDevicePointersBackward(usb_phx.Device** first, usb_phx.Device** last, usb_phx.Device** dest)
	{
		int byteCount = (int)((byte*)last - (byte*)first);
		usb_phx.Device** start = (usb_phx.Device**)((byte*)dest - byteCount);
		if (byteCount > 0)
		{
			memmove_s(start, (uint)byteCount, first, (uint)byteCount);
		}
		return start;
	}

	/// <summary>
	/// The holder's first field owns the device; when it is non-null, dvl runs on it before its
	/// memory is freed.
	/// </summary>
	internal static unsafe void DestroyProgramDialogDevice(USBProgramDialog.Device* holder)
	{
		usb_phx.Device* device = *(usb_phx.Device**)holder;
		if (device != null)
		{
			dvl((std.r*)device);
			delete(device);
		}
	}

	/// <summary>
	/// Same three-path assignment as AssignRegionVector, with 1-byte elements, so counts are plain
	/// pointer differences.
	/// </summary>
	internal static unsafe std.fj* AssignByteVector(std.fj* target, std.fj* source)
	{
		if (target != source)
		{
			byte* to = (byte*)target;
			byte* from = (byte*)source;
			byte* sourceFirst = *(byte**)(from + 12);
			byte* sourceLast = *(byte**)(from + 16);
			uint count = (uint)(sourceLast - sourceFirst);
			if (count == 0u)
			{
				ClearByteVector(target);
			}
			else
			{
				byte* first = *(byte**)(to + 12);
				byte* last = *(byte**)(to + 16);
				uint size = (uint)(last - first);
				if (count <= size)
				{
					CopyBytes(sourceFirst, sourceLast, first);
					*(byte**)(to + 16) = first + count;
				}
				else
				{
					// A target with no storage counts as capacity 0 and is reallocated.
					uint capacity = first == null ? 0u : (uint)(*(byte**)(to + 20) - first);
					if (count <= capacity)
					{
						// With 10 source bytes, size 4 and capacity 16, the first 4 bytes
						// overwrite live ones, the other 6 are appended at last, and last ends at
						// first + 10.
						byte* middle = sourceFirst + size;
						CopyBytes(sourceFirst, middle, first);
						*(byte**)(to + 16) = CopyByteRange(target, middle, sourceLast, last);
					}
					else
					{
						if (first != null)
						{
							delete(first);
						}
						if (AllocateByteVector(target, count))
						{
							*(byte**)(to + 16) = CopyByteRange(target, sourceFirst, sourceLast, *(byte**)(to + 12));
						}
					}
				}
			}
		}
		return target;
	}

	internal static unsafe void ReleaseListProxy(std.ij* proxy)
	{
		delete(*(void**)proxy);
	}

	internal static unsafe void ReleaseTreeProxy(std.ik* proxy)
	{
		delete(*(void**)proxy);
	}

	internal static unsafe void DeallocateListNode(std.im* allocator, std.il._Node* node, uint count)
	{
		delete(node);
	}

	/// <summary>
	/// The vector argument is not used; the copy is an overlap-safe move that returns dest + count.
	/// </summary>
	internal static unsafe byte* CopyByteRange(std.fj* vector, byte* first, byte* last, byte* dest)
	{
		uint count = (uint)(last - first);
		byte* end = dest + count;
		if (count > 0u)
		{
			memmove_s(dest, count, first, count);
		}
		return end;
	}

	internal static unsafe void DestroyProgrammerDialogDevice(USBProgrammerDialog.Device* holder)
	{
		usb_phx.Device* device = *(usb_phx.Device**)holder;
		if (device != null)
		{
			dvl((std.r*)device);
			delete(device);
		}
	}

	internal static unsafe void OnProgrammerTimer(USBProgrammerDialog* dialog, wxTimerEvent* timerEvent)
	{
		TryOpenTransfer(dialog);
	}

	internal static unsafe void ReleaseContainerProxy(std.iu* container)
	{
		delete(*(void**)container);
	}

	/// <summary>
	/// Allocates a 4-byte proxy holding a pointer back to the container and stores the proxy in the
	/// container's first field, which stays null if allocation fails; ReleaseContainerProxy frees
	/// it.
	/// </summary>
	internal static unsafe std.iu* ConstructContainerProxy(std.iu* container, std.it* allocator)
	{
		void* proxy = @new(4u);
		if (proxy != null)
		{
			*(std.iu**)proxy = container;
		}
		*(void**)container = proxy;
		return container;
	}

	internal static unsafe void DeallocateNode(std.iw* allocator, std.iv._Node* node, uint count)
	{
		delete(node);
	}

	/// <summary>
	/// Does nothing unless the open flag at byte 0 is set. It then closes both handles, marks them
	/// -1 and clears the flag, so a second call is harmless.
	/// </summary>
	internal static unsafe void CloseTimerDevice(USBTimerDevice* device)
	{
		byte* fields = (byte*)device;
		if (*fields != 0)
		{
			CloseHandle(*(void**)(fields + 8));
			CloseHandle(*(void**)(fields + 4));
			*(int*)(fields + 4) = -1;
			*(int*)(fields + 8) = -1;
			*fields = 0;
		}
	}

	internal static unsafe std.ios_base* SkipWs(std.ios_base* iosBase)
	{
		fba(iosBase, 1);
		return iosBase;
	}

	/// <summary>
	/// Copies the field at 0 through exq, then assigns the attribute vector at 60 and the child tag
	/// vector at 84. AssignTagVector can in turn reach CopyTag for each child, so nested trees are
	/// copied recursively.
	/// </summary>
	internal static unsafe XML_Tag* CopyTag(XML_Tag* target, XML_Tag* source)
	{
		byte* to = (byte*)target;
		byte* from = (byte*)source;
		exq((std.r*)to, (std.r*)from);
		// Byte 56 of the target is set to 1 whatever the source holds.
		to[56] = 1;
		AssignAttribVector((std.fq*)(to + 60), (std.fq*)(from + 60));
		AssignTagVector((std.fo*)(to + 84), (std.fo*)(from + 84));
		return target;
	}

	/// <summary>
	/// Tag assignment must run DestroyTag on tags it drops, unlike the region version, because each
	/// tag owns nested vectors.
	/// </summary>
	internal static unsafe std.fo* AssignTagVector(std.fo* target, std.fo* source)
	{
		if (target != source)
		{
			byte* to = (byte*)target;
			byte* from = (byte*)source;
			XML_Tag* sourceFirst = *(XML_Tag**)(from + 12);
			XML_Tag* sourceLast = *(XML_Tag**)(from + 16);
			int count = (int)((byte*)sourceLast - (byte*)sourceFirst) / 108;
			if (count == 0)
			{
				ClearTagVector(target);
			}
			else
			{
				XML_Tag* first = *(XML_Tag**)(to + 12);
				XML_Tag* last = *(XML_Tag**)(to + 16);
				// Sizes are byte distances divided by the 108-byte tag size: a 540-byte span is 5
				// tags.
				int size = (int)((byte*)last - (byte*)first) / 108;
				if ((uint)count <= (uint)size)
				{
					// After the first count tags are overwritten, the old tags from newLast to the
					// previous last are destroyed before last is moved back.
					XML_Tag* newLast = CopyTags(sourceFirst, sourceLast, first);
					DestroyTags(target, newLast, *(XML_Tag**)(to + 16));
					*(XML_Tag**)(to + 16) = (XML_Tag*)((byte*)first + count * 108);
				}
				else
				{
					int capacity = first == null ? 0 : (int)(*(byte**)(to + 20) - (byte*)first) / 108;
					if ((uint)count <= (uint)capacity)
					{
						// The overlap with live tags is assigned in place, and the remaining
						// source tags are written from the old last onward by CopyTagRange.
						XML_Tag* middle = (XML_Tag*)((byte*)sourceFirst + size * 108);
						CopyTags(sourceFirst, middle, first);
						*(XML_Tag**)(to + 16) = CopyTagRange(target, middle, sourceLast, *(XML_Tag**)(to + 16));
					}
					else
					{
						// Before the block is freed, every live tag is destroyed, and a new block
						// of exactly count tags is allocated.
						if (first != null)
						{
							DestroyTags(target, first, last);
							delete(*(void**)(to + 12));
						}
						if (AllocateTagVector(target, (uint)count))
						{
							*(XML_Tag**)(to + 16) = CopyTagRange(target, sourceFirst, sourceLast, *(XML_Tag**)(to + 12));
						}
					}
				}
			}
		}
		return target;
	}
}
