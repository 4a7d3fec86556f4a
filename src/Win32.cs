/*
 * Gathers the native Windows declarations the library's controls rely on: window message numbers,
 * window and menu style bits, tray-icon command and flag values, the structures handed to the
 * shell and to edit controls, and P/Invoke entry points into user32, shell32 and kernel32. Win32
 * itself cannot be instantiated and its own members are static, so it serves only as a container.
 * NotifyIconMessageHandler draws on it for the callback message number it matches, the mouse
 * message numbers it switches on, the balloon notification codes, and the RegisterWindowMessage
 * and PostMessage calls. A NOTIFYICONDATA whose Flags hold NIF bits, passed to Shell_NotifyIcon
 * together with a NIM command, is the shape the shell expects for tray icons.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace NorroRel.Windows.Forms
{
	/// <summary>
	/// Win32 API wrapper
	/// </summary>
	internal class Win32
	{
		#region WM
		/// <summary>
		/// Message numbers are uint while Message.Msg is int, so the message handler casts them
		/// with (int) before using them as case labels; every value here fits in an int, so the
		/// cast leaves the number unchanged.
		/// </summary>
		public class WM //Windows.h , 0350
		{
			internal const uint NULL  = 0x0000;
			internal const uint CREATE  = 0x0001;
			internal const uint DESTROY  = 0x0002;
			internal const uint MOVE  = 0x0003;
			internal const uint SIZE  = 0x0005;
			internal const uint ACTIVATE  = 0x0006;
			internal const uint SETFOCUS  = 0x0007;
			internal const uint KILLFOCUS  = 0x0008;
			internal const uint ENABLE  = 0x000A;
			internal const uint SETREDRAW  = 0x000B;
			internal const uint SETTEXT  = 0x000C;
			internal const uint GETTEXT  = 0x000D;
			internal const uint GETTEXTLENGTH  = 0x000E;
			internal const uint PAINT  = 0x000F;
			internal const uint CLOSE  = 0x0010;
			internal const uint QUERYENDSESSION  = 0x0011;
			internal const uint QUIT  = 0x0012;
			internal const uint QUERYOPEN  = 0x0013;
			internal const uint ERASEBKGND  = 0x0014;
			internal const uint SYSCOLORCHANGE  = 0x0015;
			internal const uint ENDSESSION  = 0x0016;
			internal const uint SHOWWINDOW  = 0x0018;
			internal const uint CTLCOLOR  = 0x0019;
			internal const uint WININICHANGE  = 0x001A ;
			/// <summary>
			/// SETTINGCHANGE is the same number as WININICHANGE, so a window procedure cannot tell
			/// the two apart and handles them as one message.
			/// </summary>
			internal const uint SETTINGCHANGE  = WININICHANGE;
			internal const uint DEVMODECHANGE  = 0x001B;
			internal const uint ACTIVATEAPP  = 0x001C;
			internal const uint FONTCHANGE  = 0x001D;
			internal const uint TIMECHANGE  = 0x001E;
			internal const uint CANCELMODE  = 0x001F;
			internal const uint SETCURSOR  = 0x0020;
			internal const uint MOUSEACTIVATE  = 0x0021;
			internal const uint CHILDACTIVATE  = 0x0022;
			internal const uint QUEUESYNC  = 0x0023;
			internal const uint GETMINMAXINFO  = 0x0024;
			internal const uint PAINTICON  = 0x0026;
			internal const uint ICONERASEBKGND  = 0x0027;
			internal const uint NEXTDLGCTL  = 0x0028;
			internal const uint SPOOLERSTATUS  = 0x002A;
			internal const uint DRAWITEM  = 0x002B;
			internal const uint MEASUREITEM  = 0x002C;
			internal const uint DELETEITEM  = 0x002D;
			internal const uint VKEYTOITEM  = 0x002E;
			internal const uint CHARTOITEM  = 0x002F;
			internal const uint SETFONT  = 0x0030;
			internal const uint GETFONT  = 0x0031;
			internal const uint SETHOTKEY  = 0x0032;
			internal const uint GETHOTKEY  = 0x0033;
			internal const uint QUERYDRAGICON  = 0x0037;
			internal const uint COMPAREITEM  = 0x0039;
			internal const uint GETOBJECT  = 0x003D;
			internal const uint COMPACTING  = 0x0041;
			internal const uint COMMNOTIFY  = 0x0044;
			internal const uint WINDOWPOSCHANGING  = 0x0046;
			internal const uint WINDOWPOSCHANGED  = 0x0047;
			internal const uint POWER  = 0x0048;
			internal const uint COPYDATA  = 0x004A;
			internal const uint CANCELJOURNAL  = 0x004B;
			internal const uint NOTIFY  = 0x004E;
			internal const uint INPUTLANGCHANGEREQUEST  = 0x0050;
			internal const uint INPUTLANGCHANGE  = 0x0051;
			internal const uint TCARD  = 0x0052;
			internal const uint HELP  = 0x0053;
			internal const uint USERCHANGED  = 0x0054;
			internal const uint NOTIFYFORMAT  = 0x0055;
			internal const uint CONTEXTMENU  = 0x007B;
			internal const uint STYLECHANGING  = 0x007C;
			internal const uint STYLECHANGED  = 0x007D;
			internal const uint DISPLAYCHANGE  = 0x007E;
			internal const uint GETICON  = 0x007F;
			internal const uint SETICON  = 0x0080;
			internal const uint NCCREATE = 0x0081;
			internal const uint NCDESTROY = 0x0082;
			internal const uint NCCALCSIZE = 0x0083;
			internal const uint NCHITTEST = 0x0084;
			internal const uint NCPAINT = 0x0085;
			internal const uint NCACTIVATE = 0x0086;
			internal const uint GETDLGCODE = 0x0087;
			internal const uint SYNCPAINT = 0x0088;
			internal const uint NCMOUSEMOVE = 0x00A0;
			internal const uint NCLBUTTONDOWN = 0x00A1;
			internal const uint NCLBUTTONUP = 0x00A2;
			internal const uint NCLBUTTONDBLCLK = 0x00A3;
			internal const uint NCRBUTTONDOWN = 0x00A4;
			internal const uint NCRBUTTONUP = 0x00A5;
			internal const uint NCRBUTTONDBLCLK = 0x00A6;
			internal const uint NCMBUTTONDOWN = 0x00A7;
			internal const uint NCMBUTTONUP = 0x00A8;
			internal const uint NCMBUTTONDBLCLK = 0x00A9;
			internal const uint KEYDOWN = 0x0100;
			internal const uint KEYUP = 0x0101;
			internal const uint CHAR = 0x0102;
			internal const uint DEADCHAR = 0x0103;
			internal const uint SYSKEYDOWN = 0x0104;
			internal const uint SYSKEYUP = 0x0105;
			internal const uint SYSCHAR = 0x0106;
			internal const uint SYSDEADCHAR = 0x0107;
			internal const uint KEYLAST = 0x0108;
			internal const uint IME_STARTCOMPOSITION = 0x010D;
			internal const uint IME_ENDCOMPOSITION = 0x010E;
			internal const uint IME_COMPOSITION = 0x010F;
			/// <summary>
			/// IME_KEYLAST equals IME_COMPOSITION (0x010F); it marks the end of the IME key range
			/// rather than naming a separate message.
			/// </summary>
			internal const uint IME_KEYLAST = 0x010F;
			internal const uint INITDIALOG = 0x0110;
			internal const uint COMMAND = 0x0111;
			internal const uint SYSCOMMAND = 0x0112;
			internal const uint TIMER = 0x0113;
			internal const uint HSCROLL = 0x0114;
			internal const uint VSCROLL = 0x0115;
			internal const uint INITMENU = 0x0116;
			internal const uint INITMENUPOPUP = 0x0117;
			internal const uint MENUSELECT = 0x011F;
			internal const uint MENUCHAR  = 0x0120;
			internal const uint ENTERIDLE = 0x0121;
			internal const uint MENURBUTTONUP = 0x0122;
			internal const uint MENUDRAG = 0x0123;
			internal const uint MENUGETOBJECT = 0x0124;
			internal const uint UNINITMENUPOPUP = 0x0125;
			internal const uint MENUCOMMAND = 0x0126;
			internal const uint CTLCOLORMSGBOX = 0x0132;
			internal const uint CTLCOLOREDIT = 0x0133;
			internal const uint CTLCOLORLISTBOX = 0x0134;
			internal const uint CTLCOLORBTN = 0x0135;
			internal const uint CTLCOLORDLG = 0x0136;
			internal const uint CTLCOLORSCROLLBAR = 0x0137;
			internal const uint CTLCOLORSTATIC = 0x0138;
			internal const uint MOUSEMOVE = 0x0200;
			internal const uint LBUTTONDOWN = 0x0201;
			internal const uint LBUTTONUP = 0x0202;
			internal const uint LBUTTONDBLCLK = 0x0203;
			internal const uint RBUTTONDOWN = 0x0204;
			internal const uint RBUTTONUP = 0x0205;
			internal const uint RBUTTONDBLCLK = 0x0206;
			internal const uint MBUTTONDOWN = 0x0207;
			internal const uint MBUTTONUP = 0x0208;
			internal const uint MBUTTONDBLCLK = 0x0209;
			internal const uint MOUSEWHEEL = 0x020A;
			internal const uint PARENTNOTIFY = 0x0210;
			internal const uint ENTERMENULOOP = 0x0211;
			internal const uint EXITMENULOOP = 0x0212;
			internal const uint NEXTMENU = 0x0213;
			internal const uint SIZING = 0x0214;
			internal const uint CAPTURECHANGED = 0x0215;
			internal const uint MOVING = 0x0216;
			internal const uint DEVICECHANGE = 0x0219;
			internal const uint MDICREATE = 0x0220;
			internal const uint MDIDESTROY = 0x0221;
			internal const uint MDIACTIVATE = 0x0222;
			internal const uint MDIRESTORE = 0x0223;
			internal const uint MDINEXT = 0x0224;
			internal const uint MDIMAXIMIZE = 0x0225;
			internal const uint MDITILE = 0x0226;
			internal const uint MDICASCADE = 0x0227;
			internal const uint MDIICONARRANGE = 0x0228;
			internal const uint MDIGETACTIVE = 0x0229;
			internal const uint MDISETMENU = 0x0230;
			internal const uint ENTERSIZEMOVE = 0x0231;
			internal const uint EXITSIZEMOVE = 0x0232;
			internal const uint DROPFILES = 0x0233;
			internal const uint MDIREFRESHMENU = 0x0234;
			internal const uint IME_SETCONTEXT = 0x0281;
			internal const uint IME_NOTIFY = 0x0282;
			internal const uint IME_CONTROL = 0x0283;
			internal const uint IME_COMPOSITIONFULL = 0x0284;
			internal const uint IME_SELECT = 0x0285;
			internal const uint IME_CHAR = 0x0286;
			internal const uint IME_REQUEST = 0x0288;
			internal const uint IME_KEYDOWN = 0x0290;
			internal const uint IME_KEYUP = 0x0291;
			internal const uint MOUSEHOVER = 0x02A1;
			internal const uint MOUSELEAVE = 0x02A3;
			internal const uint CUT = 0x0300;
			internal const uint COPY = 0x0301;
			internal const uint PASTE = 0x0302;
			internal const uint CLEAR = 0x0303;
			internal const uint UNDO = 0x0304;
			internal const uint RENDERFORMAT = 0x0305;
			internal const uint RENDERALLFORMATS = 0x0306;
			internal const uint DESTROYCLIPBOARD = 0x0307;
			internal const uint DRAWCLIPBOARD = 0x0308;
			internal const uint PAINTCLIPBOARD = 0x0309;
			internal const uint VSCROLLCLIPBOARD = 0x030A;
			internal const uint SIZECLIPBOARD = 0x030B;
			internal const uint ASKCBFORMATNAME = 0x030C;
			internal const uint CHANGECBCHAIN = 0x030D;
			internal const uint HSCROLLCLIPBOARD = 0x030E;
			internal const uint QUERYNEWPALETTE = 0x030F;
			internal const uint PALETTEISCHANGING = 0x0310;
			internal const uint PALETTECHANGED = 0x0311;
			internal const uint HOTKEY = 0x0312;
			internal const uint PRINT = 0x0317;
			internal const uint PRINTCLIENT = 0x0318;
			internal const uint HANDHELDFIRST = 0x0358;
			internal const uint HANDHELDLAST = 0x035F;
			internal const uint AFXFIRST = 0x0360;
			internal const uint AFXLAST = 0x037F;
			internal const uint PENWINFIRST = 0x0380;
			internal const uint PENWINLAST = 0x038F;
			/// <summary>
			/// APP (0x8000) and USER (0x0400) are the bases of the message ranges left to
			/// applications; REFLECT is derived from USER as 0x0400 + 0x1C00 = 0x2000.
			/// </summary>
			internal const uint APP  = 0x8000;
			internal const uint USER = 0x0400;
			internal const uint REFLECT = USER + 0x1C00;
			/// <summary>
			/// Lies in the USER range. The message handler treats every message with this number as
			/// a tray notification and reads the mouse message or NIN code from LParam, so the
			/// CallbackMessage given to Shell_NotifyIcon has to carry this same value.
			/// </summary>
			internal const uint NOTIFYICONCALLBACK = 0x0800;

			private WM(){}
		}
		#endregion
		#region WS
		/// <summary>
		/// Declared as uint because POPUP (0x80000000) is larger than int.MaxValue.
		/// </summary>
		internal class WS //Windows.h
		{ 
			internal const uint OVERLAPPED = 0x00000000;
			internal const uint POPUP = 0x80000000;
			internal const uint CHILD = 0x40000000;
			internal const uint MINIMIZE = 0x20000000;
			internal const uint VISIBLE = 0x10000000;
			internal const uint DISABLED = 0x08000000;
			internal const uint CLIPSIBLINGS = 0x04000000;
			internal const uint CLIPCHILDREN = 0x02000000;
			internal const uint MAXIMIZE = 0x01000000;
			internal const uint CAPTION = 0x00C00000;
			internal const uint BORDER = 0x00800000;
			internal const uint DLGFRAME = 0x00400000;
			internal const uint VSCROLL = 0x00200000;
			internal const uint HSCROLL = 0x00100000;
			internal const uint SYSMENU = 0x00080000;
			internal const uint THICKFRAME = 0x00040000;
			/// <summary>
			/// GROUP shares 0x00020000 with MINIMIZEBOX, and TABSTOP shares 0x00010000 with
			/// MAXIMIZEBOX; which meaning applies depends on whether the window is a captioned
			/// top-level window or a control in a dialog.
			/// </summary>
			internal const uint GROUP = 0x00020000;
			internal const uint TABSTOP = 0x00010000;
			internal const uint MINIMIZEBOX = 0x00020000;
			internal const uint MAXIMIZEBOX = 0x00010000;
			/// <summary>
			/// OVERLAPPED is zero and adds nothing, so the result is 0x00C00000 | 0x00080000 |
			/// 0x00040000 | 0x00020000 | 0x00010000 = 0x00CF0000.
			/// </summary>
			internal const uint OVERLAPPEDWINDOW = (OVERLAPPED | CAPTION | SYSMENU | THICKFRAME | MINIMIZEBOX | MAXIMIZEBOX);
		}
		#endregion
		#region NIM
		/// <summary>
		/// Passed as the first argument of Shell_NotifyIcon to add, change or remove the icon
		/// described by NOTIFYICONDATA; typed int to match that Int32 parameter.
		/// </summary>
		internal class NIM //shellapi.h
		{
			internal const int ADD = 0x00000000;
			internal const int MODIFY = 0x00000001;
			internal const int DELETE = 0x00000002;
		}
		#endregion
		#region MF
		/// <summary>
		/// Several flags share a value: APPEND and OWNERDRAW are both 0x100, DELETE and
		/// USECHECKBITMAPS 0x200, MF_CHANGE and HILITE 0x80, REMOVE and DEFAULT 0x1000, HELP and
		/// RIGHTJUSTIFY 0x4000, so a bit test alone cannot tell them apart. The zero-valued ones
		/// (MF_INSERT, BYCOMMAND, ENABLED, UNCHECKED, STRING, UNHILITE) are defaults: OR-ing them
		/// in changes nothing.
		/// </summary>
		internal class MF //Winuser.h
		{
			internal const uint MF_INSERT = 0x00000000;
			internal const uint MF_CHANGE = 0x00000080;
			internal const uint APPEND = 0x00000100;
			internal const uint DELETE = 0x00000200;
			internal const uint REMOVE = 0x00001000;
			internal const uint BYCOMMAND = 0x00000000;
			internal const uint BYPOSITION = 0x00000400;
			internal const uint SEPARATOR = 0x00000800;
			internal const uint ENABLED = 0x00000000;
			internal const uint GRAYED = 0x00000001;
			internal const uint DISABLED = 0x00000002;
			internal const uint UNCHECKED = 0x00000000;
			internal const uint CHECKED = 0x00000008;
			internal const uint USECHECKBITMAPS = 0x00000200;
			internal const uint STRING = 0x00000000;
			internal const uint BITMAP = 0x00000004;
			internal const uint OWNERDRAW = 0x00000100;
			internal const uint POPUP = 0x00000010;
			internal const uint MENUBARBREAK = 0x00000020;
			internal const uint MENUBREAK = 0x00000040;
			internal const uint UNHILITE = 0x00000000;
			internal const uint HILITE = 0x00000080;
			internal const uint DEFAULT = 0x00001000;
			internal const uint SYSMENU = 0x00002000;
			internal const uint HELP = 0x00004000;
			internal const uint RIGHTJUSTIFY = 0x00004000;
			internal const uint MOUSESELECT = 0x00008000;

			internal MF(){}
		}
		#endregion
		#region NIN
		/// <summary>
		/// Typed int so the message handler can use them as case labels without casts. They work
		/// out to 0x0402 (1026), 0x0404 (1028) and 0x0405 (1029); the 1027 the handler skips as
		/// NIN_SELECT sits between them. They arrive in LParam of the callback message.
		/// </summary>
		internal class NIN
		{
			internal const int BALLOONSHOW = (int) (WM.USER + 0x0002);
			internal const int BALLOONTIMEOUT = (int) (WM.USER + 0x0004);
			internal const int BALLOONUSERCLICK = (int) (WM.USER + 0x0005);

			private NIN(){}
		}
		#endregion
		#region Structures
		/// <summary>
		/// Without a StructLayout attribute a C# struct still gets sequential layout, so the fields
		/// keep this order; both strings are marshalled as pointers to UTF-16 text. Size has to be
		/// set to Marshal.SizeOf of the struct before EM_SHOWBALLOONTIP is sent, as TextBox does
		/// for its own copy.
		/// </summary>
		internal struct EDITBALLOONTIP
		{
			public int Size;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Title;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Message;
			public int Icon;
		}
		#endregion
		#region NIF
		/// <summary>
		/// OR-ed into NOTIFYICONDATA.Flags to tell the shell which fields to read: MESSAGE for
		/// CallbackMessage, ICON for Icon, TIP for Tip, INFO for the balloon fields Info, InfoTitle
		/// and InfoFlags. For example MESSAGE | ICON | TIP gives 0x7.
		/// </summary>
		internal enum NIF
		{
			MESSAGE = 0x00000001,
			ICON = 0x00000002,
			TIP = 0x00000004,
			INFO = 0x00000010
		}
		#endregion
		#region NOTIFYICONDATA
		/// <summary>
		/// CharSet.Auto makes the ByValTStr fields inline arrays of wide characters on Unicode
		/// Windows. SizeConst counts characters including the terminating null, so Tip holds at
		/// most 127 characters, Info 255 and InfoTitle 63. Size must be set to Marshal.SizeOf of
		/// the struct so the shell knows which layout it was given.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct NOTIFYICONDATA
		{
			public int Size;
			/// <summary>
			/// Window that receives CallbackMessage; together with ID it identifies the icon across
			/// ADD, MODIFY and DELETE calls.
			/// </summary>
			[MarshalAs(UnmanagedType.SysInt)]
			public IntPtr Handle;
			public int ID;
			public int Flags;
			public int CallbackMessage;
			[MarshalAs(UnmanagedType.SysInt)]
			public IntPtr Icon;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
			public string Tip;
			public int State;
			public int StateMask;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
			public string Info;
			public int Version; //Used with Shell_NotifyIcon flag NIM_SETVERSION.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string InfoTitle;
			public int InfoFlags;
			public Guid ItemGuid;
		}
		#endregion
		#region Native Method Definition
		/// <summary>
		/// System.Drawing.Point has two int fields, matching the native POINT, so the out parameter
		/// marshals directly; callers go through GetCursorPosition.
		/// </summary>
		[DllImport("user32")]
		private static extern bool GetCursorPos(out Point lpPoint);
		/// <summary>
		/// HandleRef keeps its owning object alive until the native call returns, so the handle
		/// cannot be released mid-call; SendMessage waits until the target window procedure has
		/// processed the message.
		/// </summary>
		[DllImport("user32")]
		public static extern bool SendMessage(HandleRef handle, uint msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// PostMessage only queues the message and returns at once; msg is int here, which is why
		/// the message handler casts WM.CLOSE.
		/// </summary>
		[DllImport("user32")]
		public static extern bool PostMessage(IntPtr handle, int msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// The same string yields the same number for every process in the session, which is how
		/// the handler recognises the TaskbarCreated broadcast; a result of 0 means failure, the
		/// case the handler's constructor retries. Registered numbers fall in 0xC000 to 0xFFFF.
		/// </summary>
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern uint RegisterWindowMessage(string message);
		[DllImport("user32")]
		public static extern bool SetForegroundWindow(HandleRef handle);
		/// <summary>
		/// [In] ref passes the struct by reference without copying changes back; the call returns
		/// false when the shell rejects the command.
		/// </summary>
		[DllImport("shell32", CharSet=CharSet.Auto)]
		public static extern bool Shell_NotifyIcon(Int32 message, [In] ref NOTIFYICONDATA data);
		[DllImport("Kernel32")]
		public static extern IntPtr GetLastError();
		#endregion
		#region Constructor - explicitly hidden
		/// <summary>
		/// Private so the wrapper is never instantiated; all use goes through its static members
		/// and nested types.
		/// </summary>
		private Win32(){}
		#endregion
		#region Get Cursor Position
		/// <summary>
		/// Gets the Cursor Position
		/// </summary>
		/// <returns>A Point object containing the Cursor's position.</returns>
		internal static Point GetCursorPosition()
		{
			// Returns, in screen coordinates, whatever GetCursorPos wrote into the point.
			Point lpPoint;
			GetCursorPos(out lpPoint);
			return lpPoint;
		}
		#endregion
		#region Some Helpers API
		/// <summary>
		/// Returns the Lo-Order 16-Bits of the specified value.
		/// </summary>
		/// <param name="value">The IntPtr to obtain the low 16-Bits stored.</param>
		/// <returns>An Int32 equivalent to the low 16-Bits of the specified value.</returns>
		public static int LoWord(IntPtr value)
		{
			// Only the low 32 bits survive the cast to int, then the mask keeps bits 0 to 15:
			// 0x00050003 gives 3.
			return (int)(long) value & 0xFFFF;
		}
		/// <summary>
		/// Returns the Hi-Order 16-Bits of the specified value.
		/// </summary>
		/// <param name="value">The IntPtr to obtain the high 16-Bits stored.</param>
		/// <returns>An Int32 equivalent to the high 16-Bits of the specified value.</returns>
		public static int HiWord(IntPtr value)
		{
			// The shift is arithmetic, but the mask keeps the result in 0 to 65535: 0x00050003
			// gives 5, and 0xFFFF0001 (negative as an int) gives 0xFFFF = 65535, not -1.
			return (((int)(long) value) >> 0x10) & 0xFFFF;
		}
		#endregion
	}
}
