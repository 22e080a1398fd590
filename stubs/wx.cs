// Stand-in for wxWidgets 2.8 for Windows, a GUI toolkit that is not rebuilt here: it lets the
// program start, run and end with no window. wxString keeps its text behind a counted header,
// Connect and Disconnect keep each handler's event table, and Close marks a window closed; the
// other types are only pointed at.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace b
{
	// The handler a table entry calls; entries compare it by value.
	internal struct ba
	{
		internal nint pointer;
	}
}

// The 12-byte header { nRefs, nDataLength, nAllocLength } in front of a wxString's text.
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct wxStringData
{
	internal int nRefs;
}

internal enum wxFlexSizerGrowMode
{
}

internal struct wxWindowBase
{
	internal bool closed;
}

internal struct HINSTANCE__
{
}

internal struct wxAcceleratorArray
{
}

internal struct wxApp
{
}

internal struct wxArrayInt
{
}

internal struct wxBaseArrayInt
{
}

internal struct wxBaseArrayPtrVoid
{
}

internal struct wxButtonBase
{
}

internal struct wxCharBuffer
{
}

internal struct wxCheckBox
{
}

internal struct wxCheckBoxBase
{
}

internal struct wxChildFocusEvent
{
}

internal struct wxClipboardTextEvent
{
}

internal struct wxCloseEvent
{
}

internal struct wxCommandEvent
{
}

internal struct wxContextMenuEvent
{
}

internal struct wxControl
{
}

internal struct wxEvtHandler
{
}

internal struct wxFlexGridSizer
{
}

internal struct wxFocusEvent
{
}

internal struct wxGDIImageHandlerList
{
}

internal struct wxGauge95
{
}

internal struct wxGaugeBase
{
}

internal struct wxListBase
{
}

internal struct wxMenuInfoList
{
}

internal struct wxMenuItemList
{
}

internal struct wxMenuList
{
}

internal struct wxModuleList
{
}

internal struct wxMouseEvent
{
}

internal struct wxNodeBase
{
}

internal struct wxNotifyEvent
{
}

internal struct wxObject
{
}

internal struct wxPanel
{
}

internal struct wxObjectListNode
{
}

internal struct wxPaintEvent
{
}

internal struct wxScrollEvent
{
}

internal struct wxSize
{
}

internal struct wxSizerItemList
{
}

internal struct wxStaticText
{
}

internal struct wxStaticTextBase
{
}

// A pointer to its text, which follows a wxStringData header.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct wxString
{
}

internal struct wxStringBase
{
}

internal struct wxStringList
{
}

internal struct wxStringListNode
{
}

internal struct wxTimerEvent
{
}

internal struct wxToggleButton
{
}

internal struct wxToolBarToolsList
{
}

internal struct wxTopLevelWindow
{
}

internal struct wxTopLevelWindowMSW
{
}

internal struct wxWindow
{
}

internal struct wxWindowCreateEvent
{
}

internal struct wxWindowDestroyEvent
{
}

internal struct wxWindowList
{
}

internal struct wxWindowListNode
{
}

internal struct wxwxGDIImageHandlerListNode
{
}

internal struct wxwxMenuInfoListNode
{
}

internal struct wxwxMenuItemListNode
{
}

internal struct wxwxMenuListNode
{
}

internal struct wxwxModuleListNode
{
}

internal struct wxwxSizerItemListNode
{
}

internal struct wxwxToolBarToolsListNode
{
}

internal partial class Module1
{
	private static readonly List<(nint handler, int id, int lastId, int eventType, b.ba func, nint userData, nint sink)> eventTables = new List<(nint, int, int, int, b.ba, nint, nint)>();

	// The shared empty string, whose header has nRefs -1 so that cud never frees it.
	internal static unsafe char* wxEmptyString = NewWxString(0u, -1);

	internal static unsafe int wxEntry(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* cmdLine, int show)
	{
		// The App comes from the program's creator; with no window its main loop ends at once.
		wxApp* app = wxCreateApp();
		DestroyApp((App*)app);
		delete(app);
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool eyy(wxWindowBase* window, [MarshalAs(UnmanagedType.U1)] bool force)
	{
		window->closed = true;
		return true;
	}

	internal static unsafe void ezq(wxStringBase* self, uint length, char* text, uint count)
	{
		char* data = NewWxString(length, 1);
		for (uint index = 0u; index < count; index++)
		{
			data[index] = text[index];
		}
		*(char**)self = data;
	}

	private static unsafe char* NewWxString(uint length, int nRefs)
	{
		// The text of length chars and its NUL follow the 12-byte header.
		wxStringData* header = (wxStringData*)@new(12u + (length + 1u) * 2u);
		header->nRefs = nRefs;
		char* data = (char*)((byte*)header + 12);
		data[length] = '\0';
		return data;
	}

	internal static unsafe void dav(wxEvtHandler* self, int id, int lastId, int eventType, b.ba func, wxObject* userData, wxEvtHandler* eventSink)
	{
		eventTables.Add(((nint)self, id, lastId, eventType, func, (nint)userData, (nint)eventSink));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool daw(wxEvtHandler* self, int id, int lastId, int eventType, b.ba func, wxObject* userData, wxEvtHandler* eventSink)
	{
		int index = eventTables.FindIndex(entry => entry.handler == (nint)self && entry.id == id && entry.lastId == lastId && entry.eventType == eventType && entry.func.pointer == func.pointer && entry.sink == (nint)eventSink);
		if (index < 0)
		{
			return false;
		}
		eventTables.RemoveAt(index);
		return true;
	}

	// The base destructors: the stand-in's objects hold nothing to release.
	internal static unsafe void eer(wxNodeBase* self)
	{
	}

	internal static unsafe void egz(wxListBase* self)
	{
	}

	internal static unsafe void cuy(wxCommandEvent* self)
	{
	}

	internal static unsafe void ehk(wxTopLevelWindowMSW* self)
	{
	}

	internal static unsafe void eij(wxControl* self)
	{
	}

	internal static unsafe void egx(wxBaseArrayInt* self)
	{
	}

	internal static unsafe void dyu(wxBaseArrayPtrVoid* self)
	{
	}

	internal static unsafe void ems(wxGaugeBase* self)
	{
	}

	internal static unsafe void ezu(wxApp* self)
	{
	}

	internal static unsafe void DestroyWxPanel(wxPanel* self)
	{
	}
}
