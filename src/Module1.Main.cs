using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static unsafe int Main(string[] args)
	{
		// The module start-up runs before any other code, as the C++/CLI module start did.
		CrtImplementationDetails.LanguageSupport support;
		ConstructLanguageSupport(&support);
		InitializeLanguageSupport(&support);
		DestroyLanguageSupport(&support);
		return WinMain(null, null, (sbyte*)Marshal.StringToHGlobalAnsi(string.Join(" ", args)), 10);
	}

	internal static unsafe wxApp* wxCreateApp()
	{
		return (wxApp*)@new((uint)sizeof(App));
	}

	private static unsafe void ZeroBytes(void* place, int count)
	{
		for (byte* current = (byte*)place; current != (byte*)place + count; current++)
		{
			*current = 0;
		}
	}

	internal static unsafe void CopyConstructInterval(JF3Interval* place, JF3Interval* value)
	{
		// 88 zero bytes hold an empty region vector at 64, so copy-constructing is assigning to
		// them.
		ZeroBytes(place, 88);
		CopyInterval(place, value);
	}

	internal static unsafe void DestroyIntervalRange(JF3Interval* first, JF3Interval* last, std.ft* allocator, std._Nonscalar_ptr_iterator_tag iteratorCategory)
	{
		for (byte* interval = (byte*)first; interval != (byte*)last; interval += 88)
		{
			ClearRegionVector((std.fl*)(interval + 64));
		}
	}

	internal static unsafe JF3Region* AllocateRegions(std.gb* allocator, uint count)
	{
		return (JF3Region*)@new(count * 16u);
	}

	internal static void ThrowRegionVectorTooLong()
	{
		throw new System.InvalidOperationException("vector<JF3Region> too long");
	}

	internal static unsafe XML_Tag* AllocateTags(std.fv* allocator, uint count)
	{
		return (XML_Tag*)@new(count * 108u);
	}

	internal static void ThrowTagVectorTooLong()
	{
		throw new System.InvalidOperationException("vector<XML_Tag> too long");
	}

	internal static unsafe XML_Attrib* AllocateAttribs(std.fx* allocator, uint count)
	{
		return (XML_Attrib*)@new(count * 56u);
	}

	internal static void ThrowAttribVectorTooLong()
	{
		throw new System.InvalidOperationException("vector<XML_Attrib> too long");
	}

	internal static unsafe byte* AllocateBytes(std.gc* allocator, uint count)
	{
		return (byte*)@new(count);
	}

	internal static unsafe void DestroyTag(XML_Tag* tag)
	{
		byte* fields = (byte*)tag;
		dvl((std.r*)fields);
		// The attribute vector at 60 has its first at 72 and its last at 76.
		DestroyAttribs(*(XML_Attrib**)(fields + 72), *(XML_Attrib**)(fields + 76));
		delete(*(void**)(fields + 72));
		ClearTagVector((std.fo*)(fields + 84));
	}

	internal static unsafe void DestroyAttribs(XML_Attrib* first, XML_Attrib* last)
	{
		for (byte* attribute = (byte*)first; attribute != (byte*)last; attribute += 56)
		{
			dvl((std.r*)attribute);
			dvl((std.r*)(attribute + 28));
		}
	}

	internal static unsafe XML_Tag* CopyTags(XML_Tag* first, XML_Tag* last, XML_Tag* dest)
	{
		byte* target = (byte*)dest;
		for (byte* source = (byte*)first; source != (byte*)last; source += 108)
		{
			CopyTag((XML_Tag*)target, (XML_Tag*)source);
			target += 108;
		}
		return (XML_Tag*)target;
	}

	internal static unsafe XML_Tag* CopyTagRange(std.fo* vector, XML_Tag* first, XML_Tag* last, XML_Tag* dest)
	{
		// Zero bytes are empty tags, so constructing copies is assigning to zeroed storage.
		ZeroBytes(dest, (int)((byte*)last - (byte*)first));
		return CopyTags(first, last, dest);
	}

	internal static unsafe std.fq* AssignAttribVector(std.fq* target, std.fq* source)
	{
		if (target != source)
		{
			byte* to = (byte*)target;
			byte* from = (byte*)source;
			XML_Attrib* sourceFirst = *(XML_Attrib**)(from + 12);
			XML_Attrib* sourceLast = *(XML_Attrib**)(from + 16);
			int count = (int)((byte*)sourceLast - (byte*)sourceFirst) / 56;
			XML_Attrib* first = *(XML_Attrib**)(to + 12);
			XML_Attrib* last = *(XML_Attrib**)(to + 16);
			int size = (int)((byte*)last - (byte*)first) / 56;
			int capacity = first == null ? 0 : (int)(*(byte**)(to + 20) - (byte*)first) / 56;
			if (count == 0 || count > capacity)
			{
				// An empty source empties the vector; a larger one gets a block of exactly count.
				DestroyAttribs(first, last);
				delete(first);
				if (!AllocateAttribVector(target, (uint)count))
				{
					return target;
				}
				first = *(XML_Attrib**)(to + 12);
				last = first;
				size = 0;
			}
			if (count <= size)
			{
				// The attributes past the new count are destroyed.
				CopyAttribsBackward(sourceFirst, sourceLast, (XML_Attrib*)((byte*)first + count * 56), default, default, default);
				DestroyAttribs((XML_Attrib*)((byte*)first + count * 56), last);
			}
			else
			{
				// The first size attributes overwrite live ones; the rest are built in zeroed
				// storage past the old end.
				ZeroBytes(last, (count - size) * 56);
				CopyAttribsBackward(sourceFirst, sourceLast, (XML_Attrib*)((byte*)first + count * 56), default, default, default);
			}
			*(XML_Attrib**)(to + 16) = (XML_Attrib*)((byte*)first + count * 56);
		}
		return target;
	}

	internal static unsafe void ClearByteVector(std.fj* vector)
	{
		// A byte vector has the region vector's layout, and bytes need no cleanup.
		ClearRegionVector((std.fl*)vector);
	}

	internal static unsafe void CopyConstructDevice(DratavioDevices.Device* place, DratavioDevices.Device* value)
	{
		// 100 zero bytes are a device with three empty strings.
		ZeroBytes(place, 100);
		FillDevices(place, (DratavioDevices.Device*)((byte*)place + 100), value);
	}

	internal static unsafe void DestroyDeviceRange(DratavioDevices.Device* first, DratavioDevices.Device* last, std.gh* allocator, std._Nonscalar_ptr_iterator_tag iteratorCategory)
	{
		for (byte* device = (byte*)first; device != (byte*)last; device += 100)
		{
			dvl((std.r*)device);
			dvl((std.r*)(device + 28));
			dvl((std.r*)(device + 72));
		}
	}

	internal static unsafe void ClearDeviceEvents(DratavioDevices* devices)
	{
		// The events belong to the selected device, so a new selection empties the event vector
		// that follows the device vector at 28.
		ClearEventVector((std.ge*)((byte*)devices + 28));
	}

	internal static unsafe void TryOpenTransfer(USBProgrammerDialog* dialog)
	{
		// While a device is held and its transfer is not open, each tick tries to open it.
		if (dialog->device.device != null && *(byte*)&dialog->transfer == 0)
		{
			OpenTransfer(&dialog->transfer, dialog->device.device);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ValidateJet3Settings(void* panel, std.r* errorString)
	{
		// No rule for the JET3 settings is in this code, so they are accepted.
		return true;
	}

	internal static unsafe void del(ProgramPanelBase* panel)
	{
		DestroyWxPanel((wxPanel*)panel);
	}
}
