/*
 * Drives a NotifyIcon as the shell would. Reflection reaches the icon's private handler window,
 * and that window's WndProc is called directly with the tray callback message, whose lParam
 * carries the notification. Record hooks every public event, so each test compares the exact
 * events and their order with what it expects. Other tests check that a right-button press pops up
 * the context menu, and that the restart broadcast adds a visible icon again and leaves a hidden
 * one out.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace NorroRel.Windows.Forms.Tests
{
	/// <summary>
	/// Plays the shell: delivers its callbacks to the window procedure of a NotifyIcon's handler window.
	/// </summary>
	public class NotifyIconMessageHandlerTests
	{
		private const int CallbackMessage = (int) Win32.WM.NOTIFYICONCALLBACK;

		private static Form Handler(NotifyIcon notifyIcon)
		{
			// Reads the private field named window and casts it to Form, so each test reaches the
			// same window that receives the icon's callbacks.
			return (Form)typeof(NotifyIcon).GetField("window", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(notifyIcon);
		}

		private static void Deliver(Form handler, int msg, int lParam)
		{
			// Reading Handle gives the handler's window handle; wParam is zero and lParam holds
			// the notification code.
			Message m = Message.Create(handler.Handle, msg, IntPtr.Zero, (IntPtr)lParam);
			// WndProc is protected, so it is looked up on Control and invoked by reflection, which
			// runs the handler's own override.
			typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { m });
		}

		/// <summary>
		/// Lists every event that the icon raises, with the button and clicks of a mouse event,
		/// which must be at the pointer.
		/// </summary>
		private static List<string> Record(NotifyIcon notifyIcon)
		{
			List<string> events = new List<string>();
			EventHandler record(string name) => (sender, e) =>
			{
				MouseEventArgs me = e as MouseEventArgs;
				// The assertion runs inside the handler, so any mouse event whose location differs
				// from the current pointer fails the test as it is raised.
				if (me != null) Assert.Equal(Control.MousePosition, me.Location);
				// Each entry is the event name, plus button and click count for mouse events, for
				// example "MouseUp Left 0".
				events.Add(me == null ? name : name + " " + me.Button + " " + me.Clicks);
			};
			notifyIcon.Click += record("Click");
			notifyIcon.DoubleClick += record("DoubleClick");
			notifyIcon.MouseUp += record("MouseUp");
			notifyIcon.MouseDown += record("MouseDown");
			notifyIcon.MouseMove += record("MouseMove");
			notifyIcon.BalloonClick += record("BalloonClick");
			notifyIcon.BalloonShown += record("BalloonShown");
			notifyIcon.BalloonTimeout += record("BalloonTimeout");
			return events;
		}

		/// <summary>
		/// Each row pairs a notification with the events it must raise, in order: releases raise
		/// MouseUp then Click, presses raise only MouseDown, double clicks report two clicks, and
		/// the last row expects no event at all.
		/// </summary>
		[Theory]
		[InlineData(0x202, "MouseUp Left 0", "Click Left 0")]
		[InlineData(0x208, "MouseUp Middle 0", "Click Middle 0")]
		[InlineData(0x205, "MouseUp Right 0", "Click Right 0")]
		[InlineData(0x201, "MouseDown Left 0")]
		[InlineData(0x207, "MouseDown Middle 0")]
		[InlineData(0x204, "MouseDown Right 0")]
		[InlineData(0x203, "DoubleClick Left 2")]
		[InlineData(0x209, "DoubleClick Middle 2")]
		[InlineData(0x206, "DoubleClick Right 2")]
		[InlineData(0x200, "MouseMove Left 2")]
		[InlineData(0x402, "BalloonShown")]
		[InlineData(0x404, "BalloonTimeout")]
		[InlineData(0x405, "BalloonClick")]
		[InlineData(1027)]
		public void ShellNotificationRaisesItsEvents(int notification, params string[] expected)
		{
			using (NotifyIcon notifyIcon = new NotifyIcon())
			{
				List<string> events = Record(notifyIcon);

				Deliver(Handler(notifyIcon), CallbackMessage, notification);

				Assert.Equal(expected, events);
			}
		}

		[Fact]
		public void RightButtonDownPopsUpTheContextMenuOnTheHandlerWindow()
		{
			using (NotifyIcon notifyIcon = new NotifyIcon())
			{
				Form handler = Handler(notifyIcon);
				ContextMenu menu = new ContextMenu(new[] { new MenuItem("Exit") });
				Control source = null;
				menu.Popup += (sender, e) =>
				{
					source = menu.SourceControl;
					// Mono's menu runs a loop of its own until it closes.
					handler.BeginInvoke((Action)(() => typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, null)));
				};
				notifyIcon.ContextMenu = menu;
				List<string> events = Record(notifyIcon);

				// This one notification must both raise MouseDown and open the menu, whose source
				// control is then the handler window.
				Deliver(handler, CallbackMessage, 0x204);

				Assert.Same(handler, source);
				Assert.Equal(new[] { "MouseDown Right 0" }, events);
			}
		}

		[Theory]
		[InlineData(true, "tray: add/0 icon tip \"\"")]
		[InlineData(false)]
		public void RestartedShellGetsTheIconAgainUnlessItIsHidden(bool visible, params string[] expected)
		{
			using (NotifyIcon notifyIcon = new NotifyIcon())
			{
				Form handler = Handler(notifyIcon);
				notifyIcon.Icon = System.Drawing.SystemIcons.Application;
				notifyIcon.Visible = visible;
				// ID 0 matches the id shown as add/0 in the captured lines, so these calls act on
				// the icon that the NotifyIcon registered.
				Win32.NOTIFYICONDATA icon = new Win32.NOTIFYICONDATA { Handle = handler.Handle, ID = 0 };
				// The restarted shell has forgotten every icon.
				Win32.Shell_NotifyIcon(Win32.NIM.DELETE, ref icon);

				// The handler gets the registered restart message and adds the icon again,
				// printing one add line when it is visible and nothing when it is hidden.
				string[] lines = Tray.Capture(() => Deliver(handler, (int)Win32.RegisterWindowMessage("TaskbarCreated"), 0));

				Assert.Equal(expected, lines);
				// The delete succeeds only if the icon was added again, so its result must equal
				// visible.
				Assert.Equal(visible, Win32.Shell_NotifyIcon(Win32.NIM.DELETE, ref icon));
			}
		}
	}
}
