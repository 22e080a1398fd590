// The program's own native types. Their fields are read and written at the byte offsets that
// Module1 gives, so each is a plain struct that pointers point at.
using System.Runtime.InteropServices;

internal struct JF3Region
{
}

internal struct JF3Interval
{
}

internal struct XML_Attrib
{
}

internal struct XML_Tag
{
}

internal struct DratavioDevices
{
	internal struct Device
	{
	}

	internal struct Event
	{
	}
}

internal struct usb_phx
{
	internal struct Device
	{
	}

	// Open at 0, read handle at 4, write handle at 8, last error at 80.
	[StructLayout(LayoutKind.Sequential, Size = 84)]
	internal struct Transfer
	{
	}
}

internal struct USBProgramDialog
{
	internal struct Device
	{
	}
}

// After its generated base, the dialog holds its device and that device's transfer.
internal struct USBProgrammerDialog
{
	internal USBProgrammerDialogBase dialogBase;
	internal Device device;
	internal usb_phx.Transfer transfer;

	internal struct Device
	{
		internal unsafe usb_phx.Device* device;
	}
}

internal struct USBTimerDevice
{
}

internal struct ProgramPanel
{
}

internal struct ProgramPanelJET3
{
}

internal struct ProgramPanelJET3A
{
}

internal struct JetFeeder3APanel
{
}

internal struct App
{
}

internal struct MainFrame
{
}

// The generated base classes of the program's windows.
internal struct MainFrameBase
{
}

internal struct ProgramPanelBase
{
}

internal struct JetFeeder3PanelBase
{
}

internal struct JetFeeder3APanelBase
{
}

internal struct JetFeeder3LegendPanelBase
{
}

internal struct JetFeeder3IntervalDialogBase
{
}

internal struct USBProgramDialogBase
{
}

internal struct USBProgrammerDialogBase
{
}

internal struct AdvanceSelectDialogBase
{
}
